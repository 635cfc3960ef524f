using System.IO;
using Player;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 1 and 2: the splash, and the expansion-file downloader it runs when the build uses expansion files.</summary>
    public class StartTests
    {
        private const string WINDOW = "UIPreObbDownloaderWindow/";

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

        private static GameRun StartWithExpansionFiles()
        {
            return new GameRun(() => SceneBuilder.Set(VersionController.Instance, "useExpansionFiles", true));
        }

        [Fact]
        public void TheDownloaderChecksTheConnectionThenYesFetchesTheFileIntoTheMenu()
        {
            using (GameRun game = StartWithExpansionFiles())
            {
                game.Run("wait 5");
                Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
                Assert.Equal(1f, GameRun.Find<UIPreObbDownloaderWindow>("UIPreObbDownloaderWindow").Panel.alpha);
                Assert.Equal("Checking internet connection...", GameRun.Find<UILabel>(WINDOW + "labelPopupMessage").text);

                game.Run("wait 2");
                Assert.True(GameRun.Active(WINDOW + "subpanelWantToDownload"));
                Assert.False(GameRun.Active(WINDOW + "subpanelNoInternetConnection"));
                Assert.False(GameRun.Active(WINDOW + "subpanelPopupMessage"));

                game.Run("click " + WINDOW + "ButtonYes");
                Assert.Equal("Downloading...", GameRun.Find<UILabel>(WINDOW + "labelPopupMessage").text);
                game.Run("wait 1");
                Assert.True(File.Exists(Path.Combine(game.DataPath, "obb", "main.1.obb")));
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Menu, GameState.state);
            }
        }

        [Fact]
        public void NoQuitsAndAFetchedFileSkipsTheDownloader()
        {
            using (GameRun game = StartWithExpansionFiles())
            {
                game.Run("wait 10", "click " + WINDOW + "ButtonNo");
                Assert.True(EngineLoop.QuitRequested);
                Assert.False(File.Exists(Path.Combine(game.DataPath, "obb", "main.1.obb")));
            }
            using (GameRun game = new GameRun(() =>
            {
                SceneBuilder.Set(VersionController.Instance, "useExpansionFiles", true);
                File.WriteAllBytes(Path.Combine(GooglePlayDownloader.GetExpansionFilePath(), "main.1.obb"), new byte[0]);
            }))
            {
                game.Run("wait 5");
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            }
        }
    }
}
