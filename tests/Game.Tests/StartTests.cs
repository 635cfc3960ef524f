using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashTimesOutIntoTheMainMenuWithItsVersion()
        {
            using (GameRun game = new GameRun())
            {
                Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
                game.Run("wait 5");

                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Menu, GameState.state);
                UIMainMenuWindow menu = GameRun.Find<UIMainMenuWindow>("UIMainMenuWindow");
                Assert.NotNull(menu);
                Assert.Equal(1f, menu.Panel.alpha);
                Assert.Equal(VersionController.Instance.BundleVersion, GameRun.Find<UILabel>("UIMainMenuWindow/labelVersion").text);
            }
        }
    }
}
