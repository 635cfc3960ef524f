/*
 * Tests that the game moves from its splash to the main menu, and that it runs an expansion-file
 * download prompt when environment variables turn it on. Each test creates a GameRun in a using
 * block and feeds it script commands such as "wait" and "click". Between commands it checks the
 * active scene name, GameState.state, panel alphas, label text and whether objects are active.
 * StartWithExpansionFiles sets the two environment variables only around the GameRun construction
 * and clears them afterwards, so they do not carry over into later tests in the same process.
 */
using System;
using System.IO;
using Player;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The splash, and the expansion-file downloader it runs when the build uses expansion files.</summary>
    public class StartTests
    {
        /// <summary>
        /// The trailing slash lets child names be appended directly to form object paths; POPUP is
        /// built from this prefix.
        /// </summary>
        private const string WINDOW = "UIPreObbDownloaderWindow/";
        private const string POPUP = WINDOW + "subpanelPopupMessage/";

        [Fact]
        public void TheSplashEndsIntoTheMainMenuWithItsVersion()
        {
            using (GameRun game = new GameRun())
            {
                // Right after construction, before any command has run, the splash scene is still
                // the active scene.
                Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
                game.Run("wait 5");

                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Menu, GameState.state);
                UIMainMenuWindow menu = GameRun.Find<UIMainMenuWindow>("UIMainMenuWindow");
                Assert.NotNull(menu);
                // An alpha of 1 means the menu panel is fully shown, not still fading in.
                Assert.Equal(1f, menu.Panel.alpha);
                Assert.Equal(VersionController.Instance.BundleVersion, GameRun.Find<UILabel>("UIMainMenuWindow/labelVersion").text);
            }
        }

        /// <summary>A start with the settings README names: expansion files used, the connection checked against host (this machine if null).</summary>
        private static GameRun StartWithExpansionFiles(string host = null, Action beforeFirstFrame = null)
        {
            // Setting "1" turns expansion files on, and a null host deletes the variable, so the
            // connection check falls back to this machine.
            Environment.SetEnvironmentVariable("GAME_EXPANSION_FILES", "1");
            Environment.SetEnvironmentVariable("GAME_CONNECTION_HOST", host);
            try
            {
                return new GameRun(beforeFirstFrame);
            }
            finally
            {
                // The finally block clears both variables whether or not the constructor throws.
                Environment.SetEnvironmentVariable("GAME_EXPANSION_FILES", null);
                Environment.SetEnvironmentVariable("GAME_CONNECTION_HOST", null);
            }
        }

        [Fact]
        public void TheDownloaderChecksTheConnectionThenYesFetchesTheFileIntoTheMenu()
        {
            using (GameRun game = StartWithExpansionFiles())
            {
                // At 1.5 into the run the check message is showing and the splash scene is still
                // loaded.
                game.Run("wait 1.5");
                Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
                Assert.Equal(1f, GameRun.Find<UIPreObbDownloaderWindow>("UIPreObbDownloaderWindow").Panel.alpha);
                Assert.Equal("Checking internet connection...", GameRun.Find<UILabel>(POPUP + "labelPopupMessage").text);

                // One wait later, at 2.5 in total, the popup has given way to the download
                // question; no retry button is active anywhere, because the path has no window
                // prefix.
                game.Run("wait 1");
                Assert.True(GameRun.Active(WINDOW + "subpanelWantToDownload"));
                Assert.False(GameRun.Active(WINDOW + "subpanelNoInternetConnection"));
                Assert.False(GameRun.Active(WINDOW + "subpanelPopupMessage"));
                Assert.False(GameRun.Active("ButtonRetry"));

                game.Run("click " + WINDOW + "subpanelWantToDownload/ButtonYes");
                // The label changes within the same click command, before any further wait.
                Assert.Equal("Downloading...", GameRun.Find<UILabel>(POPUP + "labelPopupMessage").text);
                game.Run("wait 1");
                // The fetched file lands under the run's data path in obb/main.1.obb, and only
                // then does the menu load.
                Assert.True(File.Exists(Path.Combine(game.DataPath, "obb", "main.1.obb")));
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Menu, GameState.state);
            }
        }

        [Fact]
        public void WithoutAConnectionOnlyRetryAnswersAndChecksAgain()
        {
            // An unspecified address: the check fails on this machine without a lookup.
            using (GameRun game = StartWithExpansionFiles("0.0.0.0"))
            {
                // The long wait gives the failing check time to finish; afterwards only the
                // no-connection panel is active and no Yes button exists.
                game.Run("wait 10");
                Assert.True(GameRun.Active(WINDOW + "subpanelNoInternetConnection"));
                Assert.False(GameRun.Active(WINDOW + "subpanelWantToDownload"));
                Assert.False(GameRun.Active("ButtonYes"));

                // Retry hides the failure panel and shows the checking message again; after 6 more
                // the failure panel is back, no file exists, and the scene is still the splash.
                game.Run("click " + WINDOW + "subpanelNoInternetConnection/ButtonRetry");
                Assert.False(GameRun.Active(WINDOW + "subpanelNoInternetConnection"));
                Assert.Equal("Checking internet connection...", GameRun.Find<UILabel>(POPUP + "labelPopupMessage").text);
                game.Run("wait 6");
                Assert.True(GameRun.Active(WINDOW + "subpanelNoInternetConnection"));
                Assert.False(File.Exists(Path.Combine(game.DataPath, "obb", "main.1.obb")));
                Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void NoQuitsAndAFetchedFileSkipsTheDownloader()
        {
            using (GameRun game = StartWithExpansionFiles())
            {
                // Run takes several commands and runs them in order: the wait reaches the
                // question, and No answers it.
                game.Run("wait 10", "click " + WINDOW + "subpanelWantToDownload/ButtonNo");
                Assert.True(EngineLoop.QuitRequested);
                Assert.False(File.Exists(Path.Combine(game.DataPath, "obb", "main.1.obb")));
            }
            // The second run starts after the first has been disposed; before its first frame it
            // writes an empty main.1.obb into the downloader's expansion path.
            using (GameRun game = StartWithExpansionFiles(null, () => File.WriteAllBytes(Path.Combine(GooglePlayDownloader.GetExpansionFilePath(), "main.1.obb"), new byte[0])))
            {
                // With that file already present, the menu loads after the splash wait without any
                // click, so a zero-length file is enough to skip the download.
                game.Run("wait 5");
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            }
        }
    }
}
