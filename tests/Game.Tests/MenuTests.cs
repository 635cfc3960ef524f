/*
 * Starts GameRun at the main menu with no save, a written save or a written engagements file, and
 * checks which buttons show and where each leads. Tests click menu and options widgets and wait
 * seconds for scenes to load. They then check the active scene, GameState.state, the save file on
 * disk and its XML, event parameters from GameRun.Params, and link addresses in the captured log.
 * The five second wait at the start gives the menu time to come up before any click. One test
 * calls Restart to start a second run over the same save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeltaDNA;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu, its options window, the loading screen it opens, and the engagements (new version, daily rewards).</summary>
    public class MenuTests
    {
        /// <summary>
        /// These are window and container path prefixes, and widget names are appended to them.
        /// </summary>
        private const string MENU = "UIMainMenuWindow/";
        private const string OPTIONS = "UIOptionsWindow/";
        private const string GENERAL = OPTIONS + "generalOptionsContainer/";
        private const string SOCIAL = OPTIONS + "socialMediaIconsContainer/";

        [Fact]
        public void NewGameShowsTheLoadingScreenWhichLoadsTheOpeningCutscene()
        {
            // A fresh run starts in the menu, and with no save written Continue is hidden.
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5");
                Assert.False(GameRun.Active(MENU + "goButtonContinue"));
                // One frame after New Game, the loading scene is active, the state names the
                // opening cutscene and the save file exists.
                game.Run("click " + MENU + "newGameButton", "frames 1");

                Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Cutscene_1_Opening, GameState.state);
                Assert.True(File.Exists(game.SavePath));
                UILoadingWindow loading = GameRun.Find<UILoadingWindow>("UILoadingWindow");
                // The loading panel is fully visible at once.
                Assert.Equal(1f, loading.Panel.alpha);
                game.Run("wait 1");
                // After one second the loading percent is 0.5 while the bar's fill sits between
                // 0.45 and 0.5; another second reaches the cutscene.
                Assert.Equal(0.5f, loading.Percent);
                Assert.InRange(GameRun.Find<UISprite>("UILoadingWindow/spriteBarFill").fillAmount, 0.45f, 0.5f);
                Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
                game.Run("wait 1");
                Assert.Equal("Cutscene_1_Opening", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void ASavedGameHidesNewGameAndContinueLoadsAkoCastle()
        {
            using (GameRun game = new GameRun())
            {
                // Writing the GodStateData resource as the save before the menu loads hides New
                // Game and shows Continue.
                game.WriteSave(Resources.Load<TextAsset>("xml/GodStateData").text);
                game.Run("wait 5");
                Assert.False(GameRun.Active(MENU + "newGameButton"));
                game.Run("click " + MENU + "goButtonContinue");

                Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Level_A_AkoCastle, GameState.state);
                Assert.True(File.Exists(game.SavePath));
                // The last continue event names both the current level and the next one.
                Dictionary<string, object> continued = GameRun.Params("continue").Last();
                Assert.Equal("Level_A_AkoCastle", continued["currentLevel"]);
                Assert.Equal("Level_001", continued["nextLevel"]);
            }
        }

        [Fact]
        public void AnEngagementWithAnotherVersionPromptsForTheUpdateInTheMenu()
        {
            using (GameRun game = new GameRun())
            {
                // The CheckNewVersion entry carries bundle version 1.1.0, this build's bundle
                // identifier from VersionController and a change log, and the menu shows the
                // version and the log in its window.
                File.WriteAllText(Path.Combine(game.DataPath, DDNA.EngagementsFile), "{\"CheckNewVersion\": {\"bundleVersion\": \"1.1.0\", "
                    + "\"bundleIndentifier\": \"" + VersionController.Instance.BundleIdentifier + "\", \"newVersionChangeLog\": \"New levels\"}}");
                game.Run("wait 5");
                Assert.Equal("1.1.0", GameRun.Find<UILabel>("UINewVersionAvailableWindow/labelBundleVersion").text);
                Assert.Equal("New levels", GameRun.Find<UILabel>("UINewVersionAvailableWindow/labelChangeLog").text);
                game.Run("click UINewVersionAvailableWindow/ButtonOk");
                // GameObject.Find finds only active objects, so null means the window is gone or
                // hidden after Ok.
                Assert.Null(GameObject.Find("UINewVersionAvailableWindow/labelBundleVersion"));
            }
        }

        [Fact]
        public void TheFirstRunOfTheDayShowsTheDailyRewardsInTheOpeningAndCollectSavesTheDaysItem()
        {
            using (GameRun game = new GameRun())
            {
                // The sign in window is dismissed before New Game, and three seconds reach the
                // opening cutscene where the rewards window shows.
                game.Run("wait 5", "click facebookSignInWindow/ButtonNo", "click " + MENU + "newGameButton", "wait 3");
                Assert.Equal("Cutscene_1_Opening", SceneManager.GetActiveScene().name);
                Assert.Equal("Pouch of Mon", GameRun.Find<UILabel>("UIDailyRewardsWindow/Day0/itemNameLabel").text);
                Assert.True(GameRun.Active("UIDailyRewardsWindow/Day0/todayCursor"));
                Assert.True(GameRun.Active("UIDailyRewardsWindow/Day1/tomorrowCursor"));
                // Before collecting, the reward item is not in the save.
                Assert.DoesNotContain("C_Mon_Pouch", game.SaveXml());

                // Collecting closes the window and saves the item, today's date and day index 0.
                game.Run("click UIDailyRewardsWindow/buttonCollect", "wait 2");
                Assert.False(GameRun.Active("UIDailyRewardsWindow"));
                string save = game.SaveXml();
                Assert.Contains("<Id>C_Mon_Pouch</Id>", save);
                // The date is matched in the default string form of DateTime.Today.
                Assert.Contains("<DailyRewardPreviousDateTime>" + System.DateTime.Today + "</DailyRewardPreviousDateTime>", save);
                Assert.Contains("<DailyRewardPreviousDay>0</DailyRewardPreviousDay>", save);

                // The save now holds a game: a second start continues it, and its load does not offer the day's reward again.
                game.Restart();
                game.Run("wait 5", "click " + MENU + "goButtonContinue", "wait 3");
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                Assert.False(GameRun.Active("UIDailyRewardsWindow"));
            }
        }

        [Fact]
        public void ArenaDeletesTheSaveAndLoadsTheDojoWithItsMusic()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5");
                // A save file exists once the menu is up, even though none was written.
                Assert.True(File.Exists(game.SavePath));
                // Arena removes the save and switches to Ako_Dojo before any wait.
                game.Run("click " + MENU + "ButtonArena");

                Assert.False(File.Exists(game.SavePath));
                Assert.Equal("Ako_Dojo", SceneManager.GetActiveScene().name);
                game.Run("wait 1");
                AudioSource music = GameRun.Find<AudioSource>("MusicController/themeAudioSource1");
                Assert.True(music.isPlaying);
                // One second later the theme source is playing a clip whose name ends in learning.
                Assert.EndsWith("learning", music.clip.name);
            }
        }

        [Fact]
        public void OptionsSwitchPanelsOpenLinksAndClose()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5", "click " + MENU + "optionsButton");
                // The window and its title label are kept so that they can be checked across the
                // panel changes below.
                UIOptionsWindow options = GameRun.Find<UIOptionsWindow>("UIOptionsWindow");
                UILabel title = GameRun.Find<UILabel>(OPTIONS + "optionsDynamicLabel");
                Assert.Equal(1f, options.Panel.alpha);
                Assert.Equal("Connect with Facebook", GameRun.Find<UILabel>(GENERAL + "facebookConnectionButton/facebookConnectionDynamicLabel").text);

                // The cutscene panel replaces the general and social containers and retitles the
                // window.
                game.Run("click " + GENERAL + "watchCutscenesButton");
                Assert.Equal("Cutscenes", title.text);
                Assert.True(GameRun.Active(OPTIONS + "cutsceneContainer"));
                Assert.False(GameRun.Active(OPTIONS + "generalOptionsContainer"));
                Assert.False(GameRun.Active(OPTIONS + "socialMediaIconsContainer"));
                // While the cutscene panel is up, the hidden New Game and social buttons do
                // nothing: no data loss prompt appears and no link reaches the log.
                game.Run("click " + GENERAL + "newGameButton", "click " + SOCIAL + "facebookIconButton");
                Assert.False(GameRun.Active(OPTIONS + "containerDataLossNotification"));
                Assert.DoesNotContain("https://www.facebook.com/", game.Log.ToString());
                game.Run("click " + OPTIONS + "closeCutscenesWindowButton");
                Assert.Equal("Options", title.text);
                Assert.True(GameRun.Active(OPTIONS + "generalOptionsContainer"));

                // One second after the credits open, their content sits between 0.5 and 1.5 in y,
                // and the general and social buttons are hidden.
                game.Run("click " + GENERAL + "openCreditsButton", "wait 1");
                Assert.Equal("Credits", title.text);
                Assert.True(GameRun.Active(OPTIONS + "creditsContainer"));
                Assert.False(GameRun.Active(GENERAL + "watchCutscenesButton"));
                Assert.False(GameRun.Active(SOCIAL + "youtubeIconButton"));
                Assert.InRange(GameRun.Find<Transform>("UICreditsWindow/containerContent").position.y, 0.5f, 1.5f);
                game.Run("click " + OPTIONS + "closeCreditsWindowButton");
                Assert.False(GameRun.Active("UICreditsWindow"));

                // With the general panel back, each link button writes its address to the log, and
                // the log is checked for all four.
                game.Run("click " + SOCIAL + "facebookIconButton", "click " + SOCIAL + "twitterIconButton",
                    "click " + SOCIAL + "youtubeIconButton", "click " + GENERAL + "privacyPolicyButton");
                string log = game.Log.ToString();
                foreach (string url in new[] { "https://www.facebook.com/", "https://twitter.com/", "https://www.youtube.com/", "game_privacy.html" })
                {
                    Assert.Contains(url, log);
                }

                // Closing takes the panel to alpha 0 and deactivates the window, leaving the menu
                // scene active.
                game.Run("click " + OPTIONS + "closeOptionsWindowsButton");
                Assert.Equal(0f, options.Panel.alpha);
                Assert.False(options.gameObject.activeSelf);
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void OptionsNewGameAsksFirstThenDeletesTheSavedGame()
        {
            using (GameRun game = new GameRun())
            {
                game.WriteSave(Resources.Load<TextAsset>("xml/GodStateData").text);
                // With a save present, New Game in options asks first, and cancelling keeps the
                // file.
                game.Run("wait 5", "click " + MENU + "optionsButton", "click " + GENERAL + "newGameButton");
                Assert.True(GameRun.Active(OPTIONS + "containerDataLossNotification"));
                game.Run("click cancelNewGameButton");
                Assert.False(GameRun.Active(OPTIONS + "containerDataLossNotification"));
                Assert.True(File.Exists(game.SavePath));

                // Confirming deletes the save and starts the load of the opening cutscene.
                game.Run("click " + GENERAL + "newGameButton", "click confirmNewGameButton");
                Assert.False(File.Exists(game.SavePath));
                Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Cutscene_1_Opening, GameState.state);
            }
        }
    }
}
