/*
 * Each test starts through GameRun, either by fast travel into Level_001 or by Continue from the
 * god save into Akō Castle. It then plays taps, clicks, swipes, key holds and simulated waits, and
 * checks UI objects by their scene paths. Together the tests cover the side tutorial pages, the
 * gesture hints and the tutorial dialog and board, pause help, theme and combat music,
 * notifications, the debug window's FPS and placement tools, and the time test's immediate GUI,
 * which is read through Commands.Dump. Labels are read only after the test has reached the state
 * that shows them.
 */
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tutorials, gesture hints, tutorial point, dialog and board in Level_001, notifications, music and
    /// sounds, the debug window's FPS counters and enemy button, and the time test's on-screen buttons beside it.</summary>
    public class GuidanceTests
    {
        /// <summary>
        /// Path prefixes below end in a slash so that a child's name can be appended directly for
        /// GameObject.Find.
        /// </summary>
        private const string SIDE = "UITutorialWindow/sideTutorialContainer/";
        private const string GESTURES = "UITutorialWindow/gesturePanel/";
        private const string NOTIFY = "UINotifyWindow/";
        private const string DEBUG = "UIDebugWindow/";

        /// <summary>
        /// GameRun.Find gives null for an object that is not found, and reading text on that null
        /// throws, so a missing label fails the test here.
        /// </summary>
        private static string Label(string name)
        {
            return GameRun.Find<UILabel>(name).text;
        }

        [Fact]
        public void WalkingIntoTheTriggerShowsTheCombatTutorialOnceWhoseButtonsPageThroughAndClose()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Assert.False(GameRun.Active("UITutorialWindow"));
                // Tapping the trigger walks the player into it, and two seconds let the side
                // tutorial open on its first page.
                game.Run("tapon TutorialTrigger_Combat", "wait 2");
                Assert.Equal("Combat", Label(SIDE + "sideTutorialContentContainer/tutorialTitleLabel"));
                Assert.Equal("Tap an enemy to lock on to him and draw your sword.", Label(SIDE + "sideTutorialContentContainer/tutorialTextLabel"));
                Assert.Equal("1/3", Label(SIDE + "sideTutorialCurrentPage"));
                // The previous button is hidden on the first page.
                Assert.False(GameRun.Active(SIDE + "sideTutorialPreviousButton"));
                // While the side tutorial is open, this flag marks the HUD's right side as taken.
                Assert.True(HudManager.Instance.OnSideTutorialRight);

                game.Run("click " + SIDE + "sideTutorialNextButton", "frames 2");
                Assert.Equal("2/3", Label(SIDE + "sideTutorialCurrentPage"));
                Assert.Equal("Swipe across the screen to strike in that direction.", Label(SIDE + "sideTutorialContentContainer/tutorialTextLabel"));
                // Going back a page returns to page one, so the pages can be turned both ways.
                game.Run("click " + SIDE + "sideTutorialPreviousButton", "frames 2");
                Assert.Equal("1/3", Label(SIDE + "sideTutorialCurrentPage"));
                // Two more next clicks go past page two to the last step.
                game.Run("click " + SIDE + "sideTutorialNextButton", "frames 2", "click " + SIDE + "sideTutorialNextButton", "frames 2");
                // The bottom step has neither title nor page count, and frees both sides of the HUD.
                Assert.Equal("", Label(SIDE + "sideTutorialContentContainer/tutorialTitleLabel"));
                Assert.Equal("", Label(SIDE + "sideTutorialCurrentPage"));
                Assert.False(HudManager.Instance.OnSideTutorialRight);

                // Next on the last step closes the tutorial window.
                game.Run("click " + SIDE + "sideTutorialNextButton", "frames 2");
                Assert.False(GameRun.Active("UITutorialWindow"));
                // Holding W for one second walks the player 2 to 10 units away from the trigger.
                game.Run("key W 1");
                Assert.InRange((PlayerController.Instance.transform.position - Scenes.TUTORIAL_TRIGGER_POSITION).magnitude, 2f, 10f);
                // The second walk ends within one unit of the trigger, yet the window stays
                // closed: the tutorial shows only once.
                game.Run("tapon TutorialTrigger_Combat", "wait 2");
                Assert.InRange((PlayerController.Instance.transform.position - Scenes.TUTORIAL_TRIGGER_POSITION).magnitude, 0f, 1f);
                Assert.False(GameRun.Active("UITutorialWindow"));
            }
        }

        [Fact]
        public void TheLockHintStaysUntilTheSentryIsTappedThenTheSwipeHintUntilASwipeThenTheDefenceHintsUntilABlockAndADodge()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                // Entering the gesture zone starts the hints, and the game switches to the
                // cinematic state for as long as they run.
                game.Run("tapon GestureTutorial", "wait 2");
                Assert.Equal(GameManager.GameplayState.CINEMATIC, GameManager.GetGameplayState());
                Assert.True(GameRun.Active(GESTURES + "LockGestureComponent(Clone)"));
                AssertHandOnSentry("LockGestureComponent(Clone)");
                // The zone's tutorial point opened the dialog and gave the board its content; the dialog's fade-in showed the board.
                Assert.Equal("[000000]Lock on, strike, then defend yourself.[-]", Label("UIHudWindow/TutorialDialog/label"));
                Assert.Equal(1f, GameRun.Find<UIWidget>("UIHudWindow/TutorialDialog").alpha);
                Assert.True(GameRun.Find<UISprite>("UIHudWindow/TutorialBoard").enabled);
                Assert.Equal("Defence", Label("UIHudWindow/TutorialBoard/Title"));
                // A click on the board hides both its sprite and its text.
                game.Run("click UIHudWindow/TutorialBoard");
                Assert.False(GameRun.Find<UISprite>("UIHudWindow/TutorialBoard").enabled);
                Assert.False(GameRun.Find<UILabel>("UIHudWindow/TutorialBoard/Text").enabled);
                // Four seconds without a tap leave the lock hint in place and the player out of
                // combat.
                game.Run("wait 4");
                Assert.True(GameRun.Active(GESTURES + "LockGestureComponent(Clone)"));
                Assert.False(PlayerComponent.Instance.InCombatMode);

                // Tapping the sentry locks on and enters combat mode, and the lock hint gives way
                // to the swipe hint while the state stays cinematic.
                game.Run("tapon Enemy_Sentry", "wait 1.5");
                Assert.True(PlayerComponent.Instance.InCombatMode);
                Assert.False(GameRun.Active(GESTURES + "LockGestureComponent(Clone)"));
                Assert.True(GameRun.Active(GESTURES + "SwipeGestureComponent(Clone)"));
                Assert.Equal(GameManager.GameplayState.CINEMATIC, GameManager.GetGameplayState());

                // This swipe goes left to right across 300 pixels at height 300 and is followed by
                // the parry hint, whose hand points at the sentry; by then the dialog has faded to
                // alpha 0.
                game.Run("swipe 500 300 800 300", "wait 0.5");
                Assert.True(GameRun.Active(GESTURES + "ParryGestureComponent(Clone)"));
                AssertHandOnSentry("ParryGestureComponent(Clone)");
                Assert.False(GameRun.Active(GESTURES + "BlockGestureComponent(Clone)"));
                Assert.Equal(0f, GameRun.Find<UIWidget>("UIHudWindow/TutorialDialog").alpha);
                // The block hint follows four seconds later, but the dodge hint waits for a tap on
                // the player, which is the block.
                game.Run("wait 4");
                Assert.True(GameRun.Active(GESTURES + "BlockGestureComponent(Clone)"));
                game.Run("wait 4");
                Assert.False(GameRun.Active(GESTURES + "DodgeGestureComponent(Clone)"));
                game.Run("tapon Player", "wait 0.5");
                Assert.True(GameRun.Active(GESTURES + "DodgeGestureComponent(Clone)"));
                Assert.Equal(GameManager.GameplayState.CINEMATIC, GameManager.GetGameplayState());
                // A double tap dodges, which closes the tutorial window and returns the state to
                // gameplay.
                game.Run("doubletap 900 200", "wait 1.5");
                Assert.False(GameRun.Active("UITutorialWindow"));
                Assert.Equal(GameManager.GameplayState.GAMEPLAY, GameManager.GetGameplayState());
            }
        }

        // A hint's hand goes to the sentry's place on the screen.
        private static void AssertHandOnSentry(string gesture)
        {
            // The check compares the hand's end-position child, in UI units, with the sentry's
            // screen point measured from the screen centre, and allows one unit of error.
            GameRun.AssertOnScreenAt(GESTURES + gesture + "/handMoveInEndPosition", GameObject.Find("Enemy_Sentry").transform.position);
        }

        [Fact]
        public void PauseHelpPagesThroughTheTutorialsWithAContentPerStep()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The help container rebuilds this page for each step; "Grig" is the object's name
                // as it is in the scene.
                string page = "UITutorialWindow/helpTutorialContainer/helpTutorialPageContainer/";
                // Help replaces the pause window with the tutorial window's help page.
                game.Run("click UIHudWindow/buttonPauseCollider", "click UIPauseWindow/ButtonHelp");
                Assert.False(GameRun.Active("UIPauseWindow"));
                Assert.Equal("1/2", Label(page + "helpTutorialPageCurrentPageLabel"));
                Assert.Equal("Walk and run", Label(page + "helpTutorialPageSubtitleLabel"));
                // Each content of the step is one child of the grid: two on the first page.
                Assert.Equal(2, GameRun.Find<Transform>(page + "helpTutorialPageGrig").childCount);
                Assert.False(GameRun.Active(page + "helpTutorialPagePreviousButton"));

                game.Run("click " + page + "helpTutorialPageNextButton", "frames 2");
                Assert.Equal("2/2", Label(page + "helpTutorialPageCurrentPageLabel"));
                Transform grid = GameRun.Find<Transform>(page + "helpTutorialPageGrig");
                Assert.Equal(3, grid.childCount);
                Assert.Equal("Tap the attacker: parry.", grid.GetChild(2).Find("tutorialTextLabel").GetComponent<UILabel>().text);
                // The second page holds three contents, and the next button is hidden on the last
                // page.
                Assert.False(GameRun.Active(page + "helpTutorialPageNextButton"));

                game.Run("click " + page + "helpTutorialPagePreviousButton", "frames 2");
                // Going back leaves two children, not five, so the grid is refilled per page
                // rather than added to.
                Assert.Equal(2, GameRun.Find<Transform>(page + "helpTutorialPageGrig").childCount);
                game.Run("click UITutorialWindow/helpTutorialContainer/ButtonClose");
                Assert.False(GameRun.Active("UITutorialWindow"));
            }
        }

        [Fact]
        public void TheLevelThemePlaysStepsSoundAndLockingAFoeCrossfadesToTheCombatMusic()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                // Two theme sources let one track fade out while the other fades in.
                AudioSource first = GameRun.Find<AudioSource>("MusicController/themeAudioSource1");
                AudioSource second = GameRun.Find<AudioSource>("MusicController/themeAudioSource2");
                // After two seconds in the level, the first source plays the journey theme at full
                // volume.
                game.Run("wait 2");
                Assert.True(first.isPlaying);
                Assert.EndsWith("audio_ambient_journey", first.clip.name);
                Assert.Equal(1f, first.volume);

                // Tapping the zone makes the player walk, so the footstep source plays a dirt step
                // clip.
                game.Run("tapon GestureTutorial", "wait 1");
                AudioSource steps = GameRun.Find<AudioSource>("Player/FootstepAudioSource");
                Assert.True(steps.isPlaying);
                Assert.Contains("Footstep_Dirt", steps.clip.name);

                // Locking on to the sentry starts the battle clip on the second source; one second
                // later both volumes lie between 0.05 and 0.95 during the crossfade.
                game.Run("wait 1", "tapon Enemy_Sentry", "wait 1");
                Assert.True(second.isPlaying);
                Assert.EndsWith("audio_event_battle", second.clip.name);
                Assert.InRange(second.volume, 0.05f, 0.95f);
                Assert.InRange(first.volume, 0.05f, 0.95f);
                // After five more seconds the first source has stopped and the second is at full
                // volume.
                game.Run("wait 5");
                Assert.False(first.isPlaying);
                Assert.Equal(1f, second.volume);
            }
        }

        [Fact]
        public void CentreAndTopNotificationsHidePushesQueueAndTheRatePromptOpensTheStore()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The centre notification stays until its OK button is clicked.
                NotifyManager.Instance.ShowCenterNotification("Consumed!", true, "Item");
                Assert.Equal("Consumed!", Label(NOTIFY + "centerNotificationLabel"));
                Assert.Equal("Item", Label(NOTIFY + "centerNotificationTitleLabel"));
                game.Run("click " + NOTIFY + "centerNotificationContainer/ButtonOK");
                Assert.False(GameRun.Active(NOTIFY + "centerNotificationContainer"));

                // A top notification shown for 1 second is still there at 0.9 seconds and gone at
                // 1.1 seconds.
                NotifyManager.Instance.ShowTopNotification("You can't carry it", 1f);
                Assert.Equal("You can't carry it", Label(NOTIFY + "topNotificationLabel"));
                game.Run("wait 0.9");
                Assert.True(GameRun.Active(NOTIFY + "topNotificationContainer"));
                game.Run("wait 0.2");
                Assert.False(GameRun.Active(NOTIFY + "topNotificationContainer"));

                string push = NOTIFY + "uiSimplePushNotification/";
                // Pushes queue: the left push shows first, slid in to x between -460 and -430; the
                // right push shows about three seconds in at x between 420 and 800; by 5.5 seconds
                // the container is gone.
                NotifyManager.Instance.ShowSimplePushNotification("Weapon Weakened!", UISimplePushNotification.SimpleNotificationStartPosition.Left);
                NotifyManager.Instance.ShowSimplePushNotification("Checkpoint reached", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                game.Run("wait 1");
                Assert.Equal("Weapon Weakened!", Label(push + "notificationLabel"));
                Assert.InRange(GameRun.Find<Transform>(push + "notificationBackground").localPosition.x, -460f, -430f);
                game.Run("wait 2");
                Assert.Equal("Checkpoint reached", Label(push + "notificationLabel"));
                Assert.InRange(GameRun.Find<Transform>(push + "notificationBackground").localPosition.x, 420f, 800f);
                game.Run("wait 2.5");
                Assert.False(GameRun.Active(NOTIFY + "simplePushNotificationContainer"));

                NotifyManager.Instance.ShowRateNotification();
                // No closes the prompt without storing "Rated".
                game.Run("click " + NOTIFY + "rateContainer/ButtonNo");
                Assert.False(GameRun.Active(NOTIFY + "rateContainer"));
                Assert.False(PlayerPrefs.HasKey("Rated"));
                NotifyManager.Instance.ShowRateNotification();
                game.Run("click " + NOTIFY + "rateContainer/ButtonYes");
                Assert.False(GameRun.Active(NOTIFY + "rateContainer"));
                Assert.Equal("True", PlayerPrefs.GetString("Rated"));
                // GameRun redirects Console output to Log, so opening the store can be checked
                // there by its address.
                Assert.Contains("play.google.com", game.Log.ToString());
            }
        }

        [Fact]
        public void TheDebugFpsButtonTogglesTheHudCounterAndSwitchPositionAndEnemyButtonsActWhereTapped()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The HUD FPS counter is off at the start, and the hack collider opens the debug
                // window.
                Assert.False(GameRun.Active("UIHudWindow/fps"));
                game.Run("click UIHudWindow/buttonHackCollider", "click " + DEBUG + "ShowFps");
                Assert.Equal("Hide", Label(DEBUG + "fpsButtonLabel"));
                // The counters' first interval after the pause is 0/0: a frame of stopped time has no rate.
                game.Run("click UIHudWindow/buttonHackCollider", "wait 2");
                Assert.Equal("60.00 FPS", Label("UIHudWindow/fps"));
                Assert.Equal(Color.green, GameRun.Find<UILabel>("UIHudWindow/fps").color);
                // The old GUIText counter shows the same rate.
                Assert.Equal("60.00 FPS", GameRun.Find<GUIText>("HUDFPS").text);

                // The same button toggles the counter off again and its label back to Show.
                game.Run("click UIHudWindow/buttonHackCollider", "click " + DEBUG + "ShowFps");
                Assert.Equal("Show", Label(DEBUG + "fpsButtonLabel"));
                Assert.False(GameRun.Active("UIHudWindow/fps"));

                // Switch position: the next tap on the ground puts the player there at once.
                Ray ray = Camera.main.ScreenPointToRay(new Vector3(900f, 650f, 0f));
                // The ray meets the y = 0 ground plane at distance -origin.y / direction.y; for
                // example, origin y 10 and direction y -0.5 give 20.
                Vector3 ground = ray.GetPoint(-ray.origin.y / ray.direction.y);
                // The sequence picks the tool, closes the debug window, then taps the screen point
                // the ray was cast from.
                game.Run("click " + DEBUG + "switchPlayerPosition", "click UIHudWindow/buttonHackCollider", "tap 900 650", "frames 2");
                Assert.InRange((PlayerController.Instance.transform.position - ground).magnitude, 0f, 0.1f);
                // The player ends within 0.1 units of the tapped point and is not auto-moving, so
                // it was placed there, not walked.
                Assert.False(PlayerController.Instance.IsInAutoMove());

                // An enemy button: the next tap on the ground spawns that enemy there (the camera still follows the moved player).
                Vector3 beside = Camera.main.WorldToScreenPoint(ground + new Vector3(3f, 0f, 0f));
                game.Run("click UIHudWindow/buttonHackCollider", "click " + DEBUG + "Samurai", "click UIHudWindow/buttonHackCollider", "tap " + (int)beside.x + " " + (int)beside.y, "frames 2");
                // The tap was 3 units to the side, and the samurai must spawn within 2 units of
                // that point as an enemy.
                Assert.InRange((GameObject.Find("Samurai(Clone)").transform.position - ground - new Vector3(3f, 0f, 0f)).magnitude, 0f, 2f);
                Assert.NotNull(GameObject.Find("Samurai(Clone)").GetComponent<EnemyComponent>());
            }
        }

        [Fact]
        public void TheTimeTestsButtonTakesASecondDateAndShowsTheSpanFromTheFirst()
        {
            using (GameRun game = GameRun.Continue())
            {
                // Dump lists the object's immediate GUI as "gui label" lines; before the button is
                // used only the main time shows, and no output log.
                Assert.Matches("gui label \"Main Time is \\d+-\\d+-\\d+-\\d+:\\d+:\\d+\"", Commands.Dump("TimeTeste"));
                Assert.DoesNotContain("Output Log", Commands.Dump("TimeTeste"));
                // The button is clicked by its GUI text, spelled as it is in the game.
                game.Run("click Generete new DateTime and compare with first");
                Assert.Matches("gui label \"Second Time is \\d+-\\d+-\\d+-\\d+:\\d+:\\d+\"", Commands.Dump("TimeTeste"));
                // The span from the first time has three leading zero fields, because both times
                // fall in the same run.
                Assert.Matches("gui label \"Output Log: 0-0-0-\\d+:\\d+:\\d+\"", Commands.Dump("TimeTeste"));
            }
        }
    }
}
