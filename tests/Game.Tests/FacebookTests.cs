/*
 * Each test launches the game in a fresh data folder through GameRun, may write a Facebook profile
 * as JSON to FB.ProfileFile there, and then clicks the first-run sign-in prompt, the menu's login
 * and logout buttons and the options window. The assertions check FB.IsLoggedIn, the PlayerPrefs
 * keys that hold the profile's fields, the first-login flag and which menu objects are active.
 * When no profile file is written, sign-in is expected to end cancelled.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Facebook sign-in from the main menu and its options.</summary>
    public class FacebookTests
    {
        private const string MENU = "UIMainMenuWindow/";
        /// <summary>
        /// The sign-in test expects the names and gender here as PlayerPrefs strings, and age_range
        /// min 21 and max 30 as PlayerPrefs integers.
        /// </summary>
        private const string PROFILE = "{\"id\":\"1001\",\"first_name\":\"Aiko\",\"last_name\":\"Sato\",\"gender\":\"female\",\"age_range\":{\"min\":21,\"max\":30}}";

        [Fact]
        public void FirstRunSignInReadsTheProfileAndTheMenuThenLogsOut()
        {
            using (GameRun game = new GameRun())
            {
                // The profile is written before any command, so it is already there when ButtonYes
                // is clicked.
                File.WriteAllText(Path.Combine(game.DataPath, FB.ProfileFile), PROFILE);
                game.Run("wait 5");
                Assert.True(GameRun.Active(MENU + "facebookSignInWindow"));
                // One frame after the click is enough for the prompt to close and for the profile
                // to be stored.
                game.Run("click facebookSignInWindow/ButtonYes", "frames 1");

                Assert.False(GameRun.Active(MENU + "facebookSignInWindow"));
                Assert.True(FB.IsLoggedIn);
                Assert.Equal("Aiko", PlayerPrefs.GetString("FB_FirstName"));
                Assert.Equal("Sato", PlayerPrefs.GetString("FB_LastName"));
                Assert.Equal("female", PlayerPrefs.GetString("FB_Gender"));
                Assert.Equal(21, PlayerPrefs.GetInt("FB_AgeRange_Min"));
                Assert.Equal(30, PlayerPrefs.GetInt("FB_AgeRange_Max"));
                // The default of 1 stands for an absent key, so reading 0 shows that the
                // first-login flag was written as cleared.
                Assert.Equal(0, PlayerPrefs.GetInt(FacebookIntegrationManager.PfKeyFirstFblogin, 1));

                game.Run("click " + MENU + "optionsButton");
                Assert.Equal("Disconnect from Facebook", GameRun.Find<UILabel>("UIOptionsWindow/generalOptionsContainer/facebookConnectionButton/facebookConnectionDynamicLabel").text);
                game.Run("click UIOptionsWindow/closeOptionsWindowsButton", "click " + MENU + "facebookLogoutButton");
                Assert.False(FB.IsLoggedIn);
                Assert.True(GameRun.Active(MENU + "facebookLoginButton"));
                Assert.False(GameRun.Active(MENU + "facebookLogoutButton"));
            }
        }

        [Fact]
        public void TheSignedInPlayerGetsTheRewardAtTheNextLoadOnce()
        {
            using (GameRun game = new GameRun())
            {
                File.WriteAllText(Path.Combine(game.DataPath, FB.ProfileFile), PROFILE);
                game.Run("wait 5", "click facebookSignInWindow/ButtonYes", "click " + MENU + "ButtonGodNewGame", "wait 4");
                // The god new game's 999999 mon plus the 1500 sign-in reward gives 1001499.
                Assert.Equal(999999 + 1500, PlayerComponent.Instance.GetMon());
                Assert.Equal("1,001,499", GameRun.Find<UILabel>("UIWorldMapWindow/monLabel").text);

                // Fast travel loads Level_002, and the unchanged total shows that the reward was
                // not paid again at that load.
                game.Run("click UIWorldMapWindow/Map/Level_002", "click UIWorldMapLevelDetailWindow/buttonFastTravel", "wait 4");
                Assert.Equal("Level_002", SceneManager.GetActiveScene().name);
                Assert.Equal(999999 + 1500, PlayerComponent.Instance.GetMon());
            }
        }

        [Fact]
        public void SignInWithoutAProfileIsCancelledAndNotAskedAgain()
        {
            using (GameRun game = new GameRun())
            {
                // No profile file is written here, so the Yes click has nothing to sign in with.
                game.Run("wait 5", "click facebookSignInWindow/ButtonYes", "frames 1");
                Assert.False(GameRun.Active(MENU + "facebookSignInWindow"));
                Assert.False(FB.IsLoggedIn);
                Assert.False(PlayerPrefs.HasKey("FB_FirstName"));
                // With a default of 1, the flag reads 1 whether it is stored as 1 or absent, so a
                // cancelled sign-in leaves it uncleared.
                Assert.Equal(1, PlayerPrefs.GetInt(FacebookIntegrationManager.PfKeyFirstFblogin, 1));
                Assert.True(GameRun.Active(MENU + "facebookLoginButton"));

                // The relaunch uses the same data folder, and the prompt stays closed even though
                // the flag still reads 1.
                game.Restart();
                game.Run("wait 5");
                Assert.False(GameRun.Active(MENU + "facebookSignInWindow"));
            }
        }

        [Fact]
        public void TheMenuButtonSignsInAfterTheFirstRunPromptWasDeclined()
        {
            using (GameRun game = new GameRun())
            {
                File.WriteAllText(Path.Combine(game.DataPath, FB.ProfileFile), PROFILE);
                // No only dismisses the prompt; the menu's login button then signs in with the
                // same profile file.
                game.Run("wait 5", "click facebookSignInWindow/ButtonNo", "click " + MENU + "facebookLoginButton", "frames 1");
                Assert.True(FB.IsLoggedIn);
                Assert.True(GameRun.Active(MENU + "facebookLogoutButton"));
                Assert.False(GameRun.Active(MENU + "facebookLoginButton"));
            }
        }
    }
}
