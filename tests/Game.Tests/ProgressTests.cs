/*
 * Checks level progress in runs started by GameRun.Travel. Commands tap on named scene objects,
 * and the asserts read the victory window's stars, lines and XP totals, moving on to the world
 * map, the next level or a cutscene, the checkpoint arrow's heading, the secret's reward and the
 * nightmare darkening. Label reads a UILabel's text by path. Toward and ArrowDirection flatten
 * vectors onto the ground plane before normalizing, so their dot product measures only horizontal
 * heading. Each run also checks the game's log or the active scene so that a level change is
 * confirmed by scene name.
 */
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Level_001's end, checkpoints, statistics and XP, reached by fast travel from a god new game;
    /// the level ends of Level_004 and Level_005.</summary>
    public class ProgressTests
    {
        /// <summary>
        /// Prefix for the victory window's object paths.
        /// </summary>
        private const string VICTORY = "UIVictoryWindow/";

        private static string Label(string name)
        {
            return GameRun.Find<UILabel>(name).text;
        }

        // The horizontal direction from the player to a world object.
        private static Vector3 Toward(string name)
        {
            Vector3 to = GameObject.Find(name).transform.position - PlayerController.Instance.transform.position;
            // Dropping y before normalizing keeps height out of the heading. A zero vector stays
            // zero after normalizing, and a zero dot product would fail the range checks below.
            return new Vector3(to.x, 0f, to.z).normalized;
        }

        private static Vector3 ArrowDirection()
        {
            // The arrow model sits around the player on the side it points to, so its offset from
            // the player gives its heading.
            Vector3 arrow = GameObject.Find("ArrowController/arrowModel").transform.position - PlayerController.Instance.transform.position;
            return new Vector3(arrow.x, 0f, arrow.z).normalized;
        }

        [Fact]
        public void WalkingIntoTheLevelEndShowsStarsLinesAndXpThenContinueOpensTheWorldMap()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                // The checkpoint is reached first, then the level end. The waits give the walk and
                // the victory window time to finish.
                game.Run("tapon CheckPoint_1", "wait 3", "tapon LevelEnd", "wait 4");
                Assert.True(GameRun.Active("UIVictoryWindow"));
                // Time.timeScale is 0 while the victory window is shown, so the game is paused.
                Assert.Equal(0f, Time.timeScale);
                Assert.Equal("Complete the level", Label(VICTORY + "StarLabel0"));
                Assert.True(GameRun.Active(VICTORY + "BigStar0"));
                Assert.False(GameRun.Active(VICTORY + "BigStar1"));
                Assert.False(GameRun.Active(VICTORY + "BigStar2"));
                Assert.Equal("Enemies beaten: ", Label(VICTORY + "Line0/nameLabel"));
                // None of the level's three enemies were beaten on this path.
                Assert.Equal("0/3", Label(VICTORY + "Line0/fraction"));
                Assert.Equal("Complete Bonus: ", Label(VICTORY + "Line2/nameLabel"));
                Assert.Equal("100", Label(VICTORY + "Line2/partialXp"));
                Assert.Equal("One Time XP Bonus: ", Label(VICTORY + "Line5/nameLabel"));
                // Completing (100), flawless (50) and the first time's bonus (50): past the 100 XP of level 2.
                Assert.Equal("200", Label(VICTORY + "totalXpLabel"));
                Assert.Equal(200f, PlayerComponent.Instance.GetXp());
                Assert.Equal(2, PlayerComponent.Instance.GetLevel());
                // Replay is 1 for Level_001 once it has been finished.
                Assert.Equal(1, WorldMapManager.Instance.MapPoints[GameState.STATE.Level_001].Replay);
                // The window's Show turns Replay off; Continue leads on.
                Assert.False(GameRun.Find<UIButton>(VICTORY + "buttonReplay").isEnabled);

                // Continue returns the player to Akō Castle's scene with the world map open.
                game.Run("click " + VICTORY + "buttonContinue", "wait 5");
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                // A panel alpha of 1 means the world map window has fully faded in.
                Assert.Equal(1f, GameRun.Find<UIWorldMapWindow>("UIWorldMapWindow").Panel.alpha);
                // One star was earned, so only the first star sprite is shown on the map point.
                Assert.True(GameRun.Active("UIWorldMapWindow/Map/Level_001/spriteFristStarReached"));
                Assert.False(GameRun.Active("UIWorldMapWindow/Map/Level_001/spriteSecondStarReached"));
                Assert.Equal(2, PlayerComponent.Instance.GetLevel());
                // The game's log must hold no exception and no levelAbandoned entry after the
                // whole flow.
                Assert.DoesNotContain("Exception", game.Log.ToString());
                Assert.DoesNotContain("levelAbandoned", game.Log.ToString());
            }
        }

        [Fact]
        public void Level004sEndGoesOnToLevel005WhoseEndGoesThroughACutsceneToLevel006()
        {
            using (GameRun game = GameRun.Travel("Level_004"))
            {
                // Each level end lies below the screen from the spawn: a walk towards it brings it into view.
                game.Run("tap 400 20", "wait 2", "tapon LevelEnd", "wait 4", "click " + VICTORY + "buttonContinue", "wait 5");
                // Continue from Level_004's victory window loads Level_005 directly, and Level_004
                // is marked for replay.
                Assert.Equal("Level_005", SceneManager.GetActiveScene().name);
                Assert.Equal(1, WorldMapManager.Instance.MapPoints[GameState.STATE.Level_004].Replay);

                game.Run("tap 400 20", "wait 2", "tapon LevelEnd", "wait 4", "click " + VICTORY + "buttonContinue", "wait 3");
                Assert.Equal("Cutscene_2", SceneManager.GetActiveScene().name);
                // Three taps, each after a pause, advance the cutscene until the talk frame shows
                // phrase 1.
                game.Run("wait 1", "tap 640 360", "wait 1", "tap 640 360", "wait 1", "tap 640 360", "wait 2");
                Assert.Equal("Cutscene 2 dialogue, phrase 1.", GameRun.Find<UILabel>("DarkVision/TalkFrame/label").text);
                // Three more taps end the dialogue, and the eight-second wait covers loading
                // Level_006.
                game.Run("tap 640 360", "wait 0.5", "tap 640 360", "wait 0.5", "tap 640 360", "wait 8");
                Assert.Equal("Level_006", SceneManager.GetActiveScene().name);
                Assert.Equal(1, WorldMapManager.Instance.MapPoints[GameState.STATE.Level_005].Replay);
                Assert.DoesNotContain("Exception", game.Log.ToString());
            }
        }

        [Fact]
        public void WalkingThroughTheCheckpointMakesItCurrentAndTheArrowPointsAtTheLevelEnd()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                // One second is given for the level to start before the arrow is checked.
                game.Run("wait 1");
                Assert.True(GameRun.Active("ArrowController/arrowModel"));
                // No FX checkpoints here: the nightmare effect stays hidden.
                Assert.False(UIManager.Instance.NightmareTexture.gameObject.activeInHierarchy);
                Vector3 first = ArrowDirection();
                // A dot product of at least 0.99 between unit vectors means the arrow points at
                // CheckPoint_1 to within about 8 degrees.
                Assert.InRange(Vector3.Dot(first, Toward("CheckPoint_1")), 0.99f, 1.01f);
                // No checkpoint is current until the player walks through one.
                Assert.Null(CheckPointsManager.Instance.GetCurrentCheckPoint());

                game.Run("tapon CheckPoint_1", "wait 3");
                Assert.Equal("CheckPoint_1", CheckPointsManager.Instance.GetCurrentCheckPoint().name);
                // Reaching the checkpoint shows its notification.
                Assert.Equal("Checkpoint reached", GameRun.Find<UILabel>("notificationLabel").text);
                // After the checkpoint, the arrow turns toward LevelEnd.
                Assert.InRange(Vector3.Dot(ArrowDirection(), Toward("LevelEnd")), 0.99f, 1.01f);
                // The upper bound of 0.9 requires the new heading to differ from the first one by
                // more than about 26 degrees.
                Assert.InRange(Vector3.Dot(ArrowDirection(), first), -1f, 0.9f);
            }
        }

        [Fact]
        public void TheSecretGivesItsXpAndItsStarAndTwoStarsAskForARatingBeforeTheMap()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                game.Run("tapon CheckPoint_1", "wait 3", "tapon SecretSpot", "wait 2");
                // The secret alone gives 30 XP, which is below the 100 XP of level 2, so the level
                // stays at 1.
                Assert.Equal(30f, PlayerComponent.Instance.GetXp());
                Assert.Equal(1, PlayerComponent.Instance.GetLevel());
                // The Secret object is deactivated once it has been collected.
                Assert.False(GameRun.Active("Secret"));

                game.Run("tapon LevelEnd", "wait 5");
                // Line1 counts secrets, and one of one was found.
                Assert.Equal("1/1", Label(VICTORY + "Line1/fraction"));
                // The secret earns the third big star.
                Assert.True(GameRun.Active(VICTORY + "BigStar2"));
                // 200 from the usual completion bonuses plus the secret's 30 gives 230.
                Assert.Equal("230", Label(VICTORY + "totalXpLabel"));
                Assert.Equal(230f, PlayerComponent.Instance.GetXp());

                game.Run("click " + VICTORY + "buttonContinue", "wait 1");
                // With two stars, Continue first opens the rating prompt and the scene stays
                // Level_001, so the map has not loaded yet.
                Assert.True(GameRun.Active("UINotifyWindow/rateContainer"));
                Assert.Equal("Level_001", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void NightmareDarkensTowardTheNextFxCheckpoint()
        {
            using (GameRun game = GameRun.Travel("Level_X1_Nightmare"))
            {
                // The first FX checkpoint's darkness at once, then deeper the nearer the player comes to the next.
                UITexture nightmare = UIManager.Instance.NightmareTexture;
                // Level_X1_Nightmare starts with FXCheckpoint_1 current and the nightmare texture
                // shown.
                Assert.Equal("FXCheckpoint_1", FXCheckpointManager.Instance.CurrentFXCheckpoint.name);
                Assert.True(nightmare.gameObject.activeSelf);
                // The starting intensity is about 0.5.
                Assert.InRange(nightmare.material.GetFloat("_Intensity"), 0.45f, 0.55f);
                game.Run("tapon FXCheckpoint_2", "wait 5");
                // After FXCheckpoint_2 is passed, no FX checkpoint is current and the intensity
                // has risen to about 1.
                Assert.Null(FXCheckpointManager.Instance.CurrentFXCheckpoint);
                Assert.InRange(nightmare.material.GetFloat("_Intensity"), 0.9f, 1.05f);
            }
        }
    }
}
