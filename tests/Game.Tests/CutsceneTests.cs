/*
 * Drives the game through scripted input and checks the opening storyboard after New Game and the
 * cutscene window's text and skip rules. Each test opens a GameRun in a using block so it is
 * disposed at the end. The test feeds the run command strings, then asserts on the active scene,
 * on whether objects are active, and on label text found by hierarchy path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The opening's storyboard and dialogue after New Game, and the cutscene window's text and skip rules.</summary>
    public class CutsceneTests
    {
        /// <summary>
        /// Prefix of the storyboard objects; Board1, Board2, Board3 and DarkVision are appended to
        /// it.
        /// </summary>
        private const string BOARDS = "UI Root/IntroStoryBoard/";
        private const string WINDOW = "UICutsceneWindow/";

        [Fact]
        public void NewGamePlaysTheOpeningBoardsAndDialogueWithTapsThenRequestsTheForest()
        {
            using (GameRun game = new GameRun())
            {
                // The first wait lets the menu come up before New Game is clicked, and the last
                // one lets the opening scene show Board1 with DarkVision still hidden.
                game.Run("wait 5", "click UIMainMenuWindow/newGameButton", "wait 3");
                Assert.Equal("Cutscene_1_Opening", SceneManager.GetActiveScene().name);
                Assert.True(GameRun.Active(BOARDS + "Board1"));
                Assert.False(GameRun.Active(BOARDS + "DarkVision"));

                // A tap at the screen's middle advances one board, and the single frame after it
                // lets the swap show before the asserts.
                game.Run("wait 1", "tap 640 360", "frames 1");
                Assert.False(GameRun.Active(BOARDS + "Board1"));
                Assert.True(GameRun.Active(BOARDS + "Board2"));
                game.Run("wait 1", "tap 640 360", "frames 1", "wait 1", "tap 640 360", "wait 2");
                Assert.False(GameRun.Active(BOARDS + "Board3"));
                UILabel speech = GameRun.Find<UILabel>("DarkVision/TalkFrame/label");
                Assert.Equal("Opening dialogue, phrase 1.", speech.text);

                game.Run("tap 640 360", "wait 0.5");
                Assert.Equal("Opening dialogue, phrase 2.", speech.text);
                // The scene is unchanged 2.5 seconds after the last phrase's tap, but is the
                // loading screen one second later.
                game.Run("tap 640 360", "wait 0.5", "tap 640 360", "wait 2.5");
                Assert.Equal("Cutscene_1_Opening", SceneManager.GetActiveScene().name);
                game.Run("wait 1");
                Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
                // The game state already names the forest while the loading screen is up.
                Assert.Equal(GameState.STATE.Level_0_Forest, GameState.state);
            }
        }

        [Fact]
        public void TapSkipsOnlyAShownTextAndSkipWaitsForTheNextSceneToBeReady()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5");
                // Menu is the state to return to, so the final skip lands in the Menu scene.
                CutsceneManager.StartCutscene(CutsceneManager.CutsceneEnum.Intro, GameState.STATE.Menu);
                game.Run("frames 2", "wait 1.2");
                Assert.Equal("Cutscene", SceneManager.GetActiveScene().name);
                UILabel text = GameRun.Find<UILabel>(WINDOW + "containerAsanoCutscene/currentAsanoText");
                Assert.Equal("Intro, frame 1, text 1.", text.text);
                // A skip-text click half a second in keeps text 1, so a text being shown is not
                // cut short.
                game.Run("click " + WINDOW + "ButtonSkipText", "wait 0.5");
                Assert.Equal("Intro, frame 1, text 1.", text.text);

                game.Run("click " + WINDOW + "ButtonSkipText", "wait 1.1");
                Assert.Equal("Intro, frame 1, text 2.", text.text);
                Collider skip = GameRun.Find<Collider>(WINDOW + "skipButton");
                // The skip collider stays disabled until the next scene is ready, so this click
                // leaves the scene as Cutscene.
                Assert.False(skip.enabled);
                game.Run("click " + WINDOW + "skipButton", "wait 2");
                Assert.Equal("Cutscene", SceneManager.GetActiveScene().name);

                // Half a second later the status reads Game Ready! and the collider is enabled, so
                // the next click goes to Menu.
                game.Run("wait 0.5");
                Assert.True(skip.enabled);
                Assert.Equal("Game Ready!", GameRun.Find<UILabel>(WINDOW + "statusGameObject/gameStatusLabel").text);
                game.Run("click " + WINDOW + "skipButton", "wait 2");
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void AMenuCutsceneButtonPlaysItWithoutSkipThenClosesTheWindow()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5", "click UIMainMenuWindow/ButtonCutscenes", "click UIMainMenuWindow/cutscenesContainer/ButtonCutsceneNightmare0", "wait 1.5");
                Assert.Equal("Nightmare 0, frame 1, text 1.", GameRun.Find<UILabel>(WINDOW + "containerGeneralCutscene/currentGeneralText").text);
                Collider skip = GameRun.Find<Collider>(WINDOW + "skipButton");
                // Skip stays disabled through a cutscene started from the menu, and afterwards the
                // window is closed with the scene still Menu.
                game.Run("wait 3");
                Assert.False(skip.enabled);
                game.Run("wait 4");
                Assert.False(GameRun.Active("UICutsceneWindow"));
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            }
        }
    }
}
