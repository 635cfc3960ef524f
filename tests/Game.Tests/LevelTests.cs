/*
 * Plays Level_A_AkoCastle through GameRun, checking the scene load, tap and hold movement, camera
 * modes, HUD counters, dialogue, pause, volume and the paths that leave or restart the level. Each
 * test starts a Continue run and sends scripted taps, holds, keys, clicks and drags. It waits real
 * seconds or frames before reading singletons such as PlayerController, CameraController and
 * GameManager. Debug actions are reached through the hack button, which is clicked once to open
 * the debug window and again to close it around each batch. Movement runs over time, so positions
 * are compared with Scenes.SPAWN_POSITION or with tolerance ranges.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Loading, movement, camera, pause and the HUD in Level_A_AkoCastle, the level Continue loads.</summary>
    public class LevelTests
    {
        /// <summary>
        /// These are window path prefixes, and widget names are appended to them.
        /// </summary>
        private const string HUD = "UIHudWindow/";
        private const string PAUSE = "UIPauseWindow/";
        private const string DEBUG = "UIDebugWindow/";
        private const string FORFEIT = "UINotifyWindow/forfeitPopUpContainer/";

        /// <summary>
        /// Returns the player's world position, read fresh on each access.
        /// </summary>
        private static Vector3 PlayerPosition
        {
            get { return PlayerController.Instance.transform.position; }
        }

        [Fact]
        public void ContinueLoadsAkoCastleWithThePlayerAndTheSavedMoneyAndCharmsOnTheHud()
        {
            using (GameRun game = GameRun.Continue())
            {
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                // Exact equality means the player has not moved since spawning.
                Assert.Equal(Scenes.SPAWN_POSITION, PlayerPosition);
                Assert.True(PlayerController.Instance.isIdle());
                Assert.Equal(999999, PlayerComponent.Instance.GetMon());
                // The HUD formats money with thousands separators: 999999 shows as 999,999.
                Assert.Equal("999,999", GameRun.Find<UILabel>(HUD + "labelMoney").text);
                Assert.Equal("9", GameRun.Find<UILabel>(HUD + "labelCharm").text);
                Assert.Equal(CameraController.CameraState.Exploration, CameraController.Instance.GetCameraState());
                // The captured log must hold no exception text from the load.
                Assert.DoesNotContain("Exception", game.Log.ToString());
            }
        }

        [Fact]
        public void TapWalksToTheGroundUnderTheFingerHoldDrivesAndWWalksAway()
        {
            using (GameRun game = GameRun.Continue())
            {
                // This is the camera's offset from the player at rest, used later to measure how
                // far the view leads or has settled.
                Vector3 cameraOffset = Camera.main.transform.position - PlayerPosition;
                Ray ray = Camera.main.ScreenPointToRay(new Vector3(900f, 650f, 0f));
                // Intersects the tap's ray with the ground plane y = 0: with an origin at height
                // 10 and a direction y of -0.5, the point lies 20 along the ray.
                Vector3 ground = ray.GetPoint(-ray.origin.y / ray.direction.y);
                game.Run("tap 900 650", "frames 2");
                // The tap spawns a target indicator, and its position is the walk destination.
                Transform indicator = GameObject.Find("TapTargetIndicator(Clone)").transform;
                Vector3 target = indicator.position;
                Assert.InRange((target - ground).magnitude, 0f, 0.1f);
                // The target lies 8 to 20 units away, far enough for the running state to appear
                // on the way.
                Assert.InRange((target - PlayerPosition).magnitude, 8f, 20f);
                Assert.True(PlayerController.Instance.IsInAutoMove());
                game.Run("wait 1");
                Assert.True(PlayerController.Instance.isInRun());
                game.Run("wait 4");
                // Four more seconds bring the player within 0.3 of the target, back to idle and
                // out of auto move.
                Assert.InRange((PlayerPosition - target).magnitude, 0f, 0.3f);
                Assert.True(PlayerController.Instance.isIdle());
                Assert.False(PlayerController.Instance.IsInAutoMove());
                // This is the camera's displacement beyond its rest offset; a positive dot product
                // with the walk direction means the camera sits ahead of the player.
                Vector3 lead = Camera.main.transform.position - PlayerPosition - cameraOffset;
                Assert.True(Vector3.Dot(lead, target - Scenes.SPAWN_POSITION) > 1f, "the bird view leads the walk: " + lead);
                game.Run("wait 5");
                // After five more seconds the camera is back within 0.3 of its rest offset.
                Assert.InRange((Camera.main.transform.position - PlayerPosition - cameraOffset).magnitude, 0f, 0.3f);

                Vector3 away = Camera.main.transform.forward;
                // The camera's forward vector is flattened onto the ground and normalized, so the
                // dot products below measure ground distance away from the camera.
                away = new Vector3(away.x, 0f, away.z).normalized;
                Vector3 before = PlayerPosition;
                // A one second hold at 640, 700 must move the player 1 to 5 units along that
                // direction.
                game.Run("hold 640 700 1");
                Assert.InRange(Vector3.Dot(PlayerPosition - before, away), 1f, 5f);
                before = PlayerPosition;
                // Holding S for one second moves the player back toward the camera; taking before
                // minus after makes that distance positive.
                game.Run("key S 1");
                Assert.InRange(Vector3.Dot(before - PlayerPosition, away), 1f, 5f);
            }
        }

        [Fact]
        public void ThirdPersonCameraTurnsTapsOffAndFollowsBehindWhileWOrTheJoystickDrives()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The debug window's camera mode button switches to third person. The hack button
                // is clicked again to close the window, and five seconds let the camera settle.
                game.Run("click " + HUD + "buttonHackCollider", "click " + DEBUG + "ChangeCameraModeViews");
                Assert.Equal("Camera: ThirdPerson", GameRun.Find<UILabel>(DEBUG + "cameraLabel").text);
                game.Run("click " + HUD + "buttonHackCollider", "wait 5");
                Assert.True(CameraController.Instance.IsOnThirdPersonCamera());
                // Third person turns tap to move off, so the tap below leaves the player on the
                // spawn point.
                Assert.False(InputManager.Instance.TouchForMovementOn);
                // The camera sits within 0.1 of the player's NormalCamPosReference transform.
                Assert.InRange((Camera.main.transform.position - PlayerComponent.Instance.NormalCamPosReference.position).magnitude, 0f, 0.1f);

                game.Run("tap 900 650", "wait 1");
                Assert.Equal(Scenes.SPAWN_POSITION, PlayerPosition);
                game.Run("key W 2", "wait 2");
                // Two seconds of W move the player 5 to 9 units along world z from the spawn,
                // while the camera stays within 0.3 of its reference.
                Assert.InRange(PlayerPosition.z - Scenes.SPAWN_POSITION.z, 5f, 9f);
                Assert.InRange((Camera.main.transform.position - PlayerComponent.Instance.NormalCamPosReference.position).magnitude, 0f, 0.3f);

                // The third person view shows the on-screen joystick (bottom left, centred on 140, 140): held up, it drives ahead.
                Assert.True(InputManager.Instance.VirtualJoysticksOn);
                Vector3 ahead = Camera.main.transform.forward;
                Vector3 before = PlayerPosition;
                // The hold at 140, 220 is 80 pixels above the joystick centre given in the comment
                // above.
                game.Run("hold 140 220 1");
                // The camera's forward vector is flattened, so only ground movement ahead counts
                // toward the 1 to 5 units.
                Assert.InRange(Vector3.Dot(PlayerPosition - before, new Vector3(ahead.x, 0f, ahead.z).normalized), 1f, 5f);
            }
        }

        [Fact]
        public void MonCharmAndXpGainedShowOnTheHud()
        {
            using (GameRun game = GameRun.Continue())
            {
                Assert.False(GameRun.Active(HUD + "levelUpContainer"));
                // The debug buttons add mon, a charm and XP in one batch. The XP takes the player
                // to level 2, which shows the level up container.
                game.Run("click " + HUD + "buttonHackCollider", "click " + DEBUG + "AddMon", "click " + DEBUG + "AddCharm", "click " + DEBUG + "AddXp",
                    "click " + HUD + "buttonHackCollider", "wait 1");
                Assert.Equal(2, PlayerComponent.Instance.GetLevel());
                Assert.Equal("2", GameRun.Find<UILabel>(HUD + "levelUpContainer/levelLabel").text);
                Assert.True(GameRun.Active(HUD + "levelUpContainer"));
                // Two more seconds let the HUD counters finish: 999,999 plus 100 mon is 1,000,099,
                // and 9 charms become 10.
                game.Run("wait 2");
                Assert.Equal("1,000,099", GameRun.Find<UILabel>(HUD + "labelMoney").text);
                Assert.Equal("10", GameRun.Find<UILabel>(HUD + "labelCharm").text);
                // The last characterLevelUp event's parameters carry the level name and the money
                // after the gain.
                Dictionary<string, object> levelUp = GameRun.Params("characterLevelUp").Last();
                Assert.Equal("Level_A_AkoCastle", levelUp["currentLevel"]);
                Assert.Equal(1000099, levelUp["money"]);

                // 100 XP past level 2's 100, the sheet's bar has come that far of the 183 to level 3's 283.
                PlayerComponent.Instance.GainXp(100f);
                game.Run("click " + HUD + "buttonPlayerSheetCollider", "frames 2");
                Assert.Equal(100f / 183f, GameRun.Find<UIProgressBar>("UIPlayerSheetWindow/nextLevelProgressBar").value, 3);
            }
        }

        [Fact]
        public void APotionMadeReadyOnTheSheetIsDrunkFromTheHudsReadyItemsButton()
        {
            using (GameRun game = GameRun.Continue())
            {
                // This is the path to the HUD's slidable button; its ButtonDrag child is dragged
                // onto an option to use that option.
                string ready = HUD + "readyItemsContainer/readyItemsSlidableButton/";
                // The container is hidden until a usable item sits in an equipment ready slot.
                Assert.False(GameRun.Active(HUD + "readyItemsContainer"));
                // Moving the potion from pack slot 2 to equipment slot 7 makes it a ready item on
                // the HUD once the sheet closes.
                game.Run("click " + HUD + "buttonPlayerSheetCollider", "frames 2", "drag UIPlayerSheetWindow/itemSlotGrid/B2 UIPlayerSheetWindow/Equipment/E7",
                    "frames 2", "click UIPlayerSheetWindow/closeButton", "frames 2");
                Assert.True(GameRun.Active(ready + "ButtonDrag"));
                PlayerComponent.Instance.SetHealth(40f);
                // Dragging onto Option0 drinks the potion: health goes from 40 to about 90, the
                // stack in slot 7 drops to 4, and option 0 starts its cooldown.
                game.Run("drag " + ready + "ButtonDrag " + ready + "Option0", "frames 2");
                Assert.InRange(PlayerComponent.Instance.GetHealth(), 90f, 91f);
                Assert.Equal(4, PlayerController.Instance.GetComponent<EquipmentManager>().Slots[7].ItemData.Quantity);
                // TrimEnd drops the trailing slash so the path names the button object itself.
                Assert.True(GameRun.Find<UISlidableButton>(ready.TrimEnd('/')).IsOptionInCooldown(0));
            }
        }

        [Fact]
        public void TheEldersExtendedDialogueHoldsTheGameOnTheHudTillTapsTakeItThrough()
        {
            using (GameRun game = GameRun.Continue())
            {
                string dialogue = HUD + "extendedDialogue";
                Assert.False(GameRun.Active(dialogue));
                // The tapon command taps the Npc_Elder object; six seconds let the player reach
                // the elder and the dialogue open.
                game.Run("tapon Npc_Elder", "wait 6");
                Assert.Equal("Elder", GameRun.Find<UILabel>(dialogue + "/nameLabel").text);
                Assert.Equal("Sit, samurai. Hear how Ako fell.", GameRun.Find<UILabel>(dialogue + "/textLabel").text);
                // While the dialogue is up, the gameplay state is PLAYER_ON_INTERACTION, which
                // holds play.
                Assert.Equal(GameManager.GameplayState.PLAYER_ON_INTERACTION, GameManager.GetGameplayState());
                // The first click, after five seconds, advances to the player's reply; the next
                // click closes the dialogue and returns the state to GAMEPLAY.
                game.Run("wait 5", "click " + dialogue);
                Assert.Equal("I am listening, elder.", GameRun.Find<UILabel>(dialogue + "/textLabel").text);
                game.Run("click " + dialogue, "frames 2");
                Assert.False(GameRun.Active(dialogue));
                Assert.Equal(GameManager.GameplayState.GAMEPLAY, GameManager.GetGameplayState());
            }
        }

        [Fact]
        public void PauseStopsTimeAndResumes()
        {
            using (GameRun game = GameRun.Continue())
            {
                // Pausing sets the time scale to 0, and the pause window shows the volume as a
                // percentage, 50 here.
                game.Run("click " + HUD + "buttonPauseCollider");
                Assert.Equal(0f, Time.timeScale);
                Assert.Equal(GameManager.GameplayState.PAUSE, GameManager.GetGameplayState());
                Assert.Equal("50", GameRun.Find<UILabel>(PAUSE + "currentVolumeLabel").text);
                Vector3 before = PlayerPosition;
                // With time stopped, a second of real time after the tap does not move the player.
                game.Run("tap 900 650", "wait 1");
                Assert.Equal(before, PlayerPosition);

                game.Run("click " + PAUSE + "resumeGameButton", "wait 1");
                Assert.False(GameRun.Active("UIPauseWindow"));
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(GameManager.GameplayState.GAMEPLAY, GameManager.GetGameplayState());
            }
        }

        [Fact]
        public void MasterVolumeIsHeardAtOnceAndKeptInTheNextSave()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The slider's bar spans 400 pixels about the screen's centre: a drag to a quarter of it.
                game.Run("click " + HUD + "buttonPauseCollider", "drag " + PAUSE + "masterVolumeSlider 540 360");
                // The label and the listener agree: 25 percent is a volume of 0.25.
                Assert.Equal("25", GameRun.Find<UILabel>(PAUSE + "currentVolumeLabel").text);
                Assert.Equal(0.25f, AudioListener.volume);
                // The debug save writes the current settings into the save XML, which is read back
                // from disk.
                game.Run("click " + PAUSE + "resumeGameButton", "click " + HUD + "buttonHackCollider", "click " + DEBUG + "OnSaveClick");
                Assert.Contains("<currentMasterVolume>0.25</currentMasterVolume>", game.SaveXml());

                // Restarting from pause reloads the level, and the volume of 0.25 survives the
                // reload and shows again in the pause window.
                game.Run("click " + HUD + "buttonHackCollider", "click " + HUD + "buttonPauseCollider", "click " + PAUSE + "ButtonRestart", "wait 3");
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                Assert.Equal(0.25f, AudioListener.volume);
                game.Run("click " + HUD + "buttonPauseCollider");
                Assert.Equal("25", GameRun.Find<UILabel>(PAUSE + "currentVolumeLabel").text);
            }
        }

        [Fact]
        public void MainMenuWithUnsavedMonAsksTheForfeitFirst()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The debug mon adds 100 unsaved mon, which the forfeit popup reports.
                game.Run("click " + HUD + "buttonHackCollider", "click " + DEBUG + "AddMon", "click " + HUD + "buttonHackCollider");
                game.Run("click " + HUD + "buttonPauseCollider", "click " + PAUSE + "ButtonMainMenu");
                Assert.True(GameRun.Active(FORFEIT + "ButtonYes"));
                Assert.Equal("100", GameRun.Find<UILabel>("UINotifyWindow/forfeitMon").text);

                // Declining the forfeit closes both the popup and the pause window and resumes
                // time in the same level.
                game.Run("click " + FORFEIT + "ButtonNo", "wait 1");
                Assert.False(GameRun.Active("UIPauseWindow"));
                Assert.False(GameRun.Active(FORFEIT + "ButtonYes"));
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                Assert.Equal(1f, Time.timeScale);

                // Accepting the forfeit goes to the menu, and the save keeps 999999 without the
                // extra 100.
                game.Run("click " + HUD + "buttonPauseCollider", "click " + PAUSE + "ButtonMainMenu", "click " + FORFEIT + "ButtonYes", "wait 3");
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.Contains("<mon>999999</mon>", game.SaveXml());
                // Single requires exactly one levelAbandoned event, and that event names the level
                // that was left.
                Assert.Equal("Level_A_AkoCastle", GameRun.Params("levelAbandoned").Single()["currentLevel"]);
            }
        }

        [Fact]
        public void RestartWithNothingToLoseReloadsTheLevel()
        {
            using (GameRun game = GameRun.Continue())
            {
                // Two seconds of walking move the player off the spawn point, so the reset after
                // the reload can be seen.
                game.Run("tap 900 650", "wait 2");
                Assert.NotEqual(Scenes.SPAWN_POSITION, PlayerPosition);
                game.Run("click " + HUD + "buttonPauseCollider", "click " + PAUSE + "ButtonRestart");
                // Restart passes first through LoadingScreen; three seconds later the level is
                // loaded again with the player at spawn and time running.
                Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
                game.Run("wait 3");
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                Assert.Equal(Scenes.SPAWN_POSITION, PlayerPosition);
                Assert.Equal(1f, Time.timeScale);
            }
        }
    }
}
