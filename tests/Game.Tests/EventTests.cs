/*
 * Plays scripted sessions in several levels and checks how triggers fire their events:
 * notifications, dialogue bubbles, counted secrets, objects shown or hidden, saved event ids, and
 * cinematics with camera moves, fades and slow motion. The triggers also drive an NPC guide, a
 * duel lesson and an arena wave. Most tests start with GameRun.Travel to a level, and the rest
 * start at the main menu. Every run is disposed through a using block. State is read through
 * singletons such as PlayerController.Instance, GameManager and Time.timeScale, through private
 * fields fetched by name with SceneBuilder.Get, and through the run's save XML and log text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using SmartObjects;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Level_002's shrine, its collider events saved and replayed, its cinematic and slow motion; the event
    /// chains of the other trigger and handler kinds (Akō Castle's errand, Level_001's west wall, the dojo's arena); the cinematics
    /// of Level_001's duel and passage and of Akō Castle's monk.</summary>
    public class EventTests
    {
        /// <summary>
        /// Prefix of HUD children such as the pause, hack and exit-combat buttons.
        /// </summary>
        private const string HUD = "UIHudWindow/";
        private const string TOP_NOTIFICATION = "UINotifyWindow/topNotificationContainer";
        /// <summary>
        /// Label showing the side tutorial's page as "current/total", polled by the counsel test.
        /// </summary>
        private const string SIDE_PAGE = "UITutorialWindow/sideTutorialContainer/sideTutorialCurrentPage";

        /// <summary>
        /// Returns the HUD bubble's text, or null when no UIHudSimpleDialogueComponent is in the
        /// scene, which the tests treat as no bubble shown.
        /// </summary>
        private static string Bubble()
        {
            UIHudSimpleDialogueComponent bubble = Object.FindObjectOfType<UIHudSimpleDialogueComponent>();
            return bubble == null ? null : ((GameObject)SceneBuilder.Get(bubble, "simpleDialogueText")).GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Secrets recorded in the current statistics try; the shrine adds one, and after a restart
        /// the count reads 0.
        /// </summary>
        private static int Secrets
        {
            get { return StatisticsManager.Instance.NewStatisticTry.SecretStatistic.Count; }
        }

        [Fact]
        public void WalkingIntoTheShrineFiresItsHandlersAndTheOpenedGateIsReplayedAfterARestart()
        {
            using (GameRun game = GameRun.Travel("Level_002"))
            {
                Assert.False(GameRun.Active(TOP_NOTIFICATION));
                Assert.True(GameRun.Active("ShrineGate"));
                Assert.False(GameRun.Active("ShrineCinematicZone"));
                // Three seconds are enough to walk into the shrine zone and fire all of its
                // handlers together. The handlers show the notification and the bubble, add one
                // secret, hide the gate and the zone, and show the cinematic zone.
                game.Run("tapon ShrineZone", "wait 3");
                Assert.InRange((PlayerController.Instance.transform.position - Scenes.SHRINE_ZONE_POSITION).magnitude, 0f, 1.5f);
                Assert.Equal("The forgotten shrine of Ako", ((UILabel)SceneBuilder.Get(GameRun.Find<UINotifyWindow>("UINotifyWindow"), "topNotificationLabel")).text);
                Assert.Equal("Incense still burns here...", Bubble());
                Assert.Equal(1, Secrets);
                Assert.False(GameRun.Active("ShrineGate"));
                Assert.False(GameRun.Active("ShrineZone"));
                Assert.True(GameRun.Active("ShrineCinematicZone"));
                // Three more seconds let the bubble and notification time out while the objects
                // stay as changed.
                game.Run("wait 3");
                Assert.Null(Bubble());
                Assert.False(GameRun.Active(TOP_NOTIFICATION));

                // The hack collider opens the debug window and, clicked again, closes it, so the
                // save holds the gate-opened event.
                game.Run("click " + HUD + "buttonHackCollider", "click UIDebugWindow/OnSaveClick", "click " + HUD + "buttonHackCollider");
                Assert.Contains("<Event>Level_002_ShrineGateOpened</Event>", game.SaveXml());
                // After a restart the saved event is replayed: gate and zone stay hidden and the
                // cinematic zone shown, but the notification, bubble and secret do not come back.
                game.Run("click " + HUD + "buttonPauseCollider", "click UIPauseWindow/ButtonRestart", "wait 3");
                Assert.Equal("Level_002", SceneManager.GetActiveScene().name);
                Assert.Equal(Scenes.SPAWN_POSITION, PlayerController.Instance.transform.position);
                Assert.False(GameRun.Active("ShrineGate"));
                Assert.False(GameRun.Active("ShrineZone"));
                Assert.True(GameRun.Active("ShrineCinematicZone"));
                Assert.False(GameRun.Active(TOP_NOTIFICATION));
                Assert.Null(Bubble());
                Assert.Equal(0, Secrets);
            }
        }

        // Walks through the opened shrine gate into the cinematic's zone.
        private static void StartCinematic(GameRun game)
        {
            // The wait lets the shrine zone's event open the gate and show the cinematic zone
            // before the player walks into it.
            game.Run("tapon ShrineZone", "wait 3", "tapon ShrineCinematicZone");
        }

        [Fact]
        public void TheShrineCinematicRunsItsStepsInOrderAsACinematicThenGivesTheGameBack()
        {
            using (GameRun game = GameRun.Travel("Level_002"))
            {
                StartCinematic(game);
                UIPanel hud = GameRun.Find<UIHudWindow>("UIHudWindow").Panel;
                TweenPosition bar = GameRun.Find<TweenPosition>(HUD + "uiCinematicsBarComponent/topCinematicBar");
                Transform camera = Camera.main.transform;
                Vector3 view = GameObject.Find("ShrineCinematic/ShrineView").transform.position;
                // Step names in the order they must happen; each labels the predicate at the same
                // index in shows and appears in failure messages.
                string[] steps = { "cinematic without HUD", "camera at the shrine", "line", "player on the steps", "HUD back", "camera back", "slow motion", "normal time", "gameplay" };
                Func<bool>[] shows =
                {
                    () => GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC && hud.alpha == 0f && bar.tweenFactor > 0f,
                    () => (camera.position - view).magnitude < 0.35f,
                    () => Bubble() == "Lord Asano prayed here before his fall.",
                    () => (PlayerController.Instance.transform.position - Scenes.SHRINE_STEPS_POSITION).magnitude < 0.1f,
                    () => hud.alpha == 1f && GameRun.Active(HUD + "buttonPauseCollider"),
                    () => (camera.position - CameraController.Instance.LastPositionBeforePlayingAnim).magnitude < 0.35f,
                    () => Time.timeScale == 0.25f,
                    () => Time.timeScale == 1f,
                    () => GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY
                };
                // Each step's first frame after the step before it; the steps that show something new must not show any earlier.
                bool[] fresh = { true, true, true, true, false, false, true, false, false };
                // frames[i] is the frame at which step i held in its turn, and earliest[i] is the
                // first frame at which a fresh step's predicate held at all.
                List<int> frames = new List<int>();
                int[] earliest = { -1, -1, -1, -1, -1, -1, -1, -1, -1 };
                float barLowest = bar.transform.localPosition.y;
                // Up to 900 single frames, ending early once every step has been reached.
                for (int frame = 0; frame < 900 && frames.Count < steps.Length; frame++)
                {
                    game.Run("frames 1");
                    barLowest = Math.Min(barLowest, bar.transform.localPosition.y);
                    for (int i = 0; i < steps.Length; i++)
                    {
                        // Only the first match is kept: once earliest[i] is set it is never
                        // replaced. Steps marked false in fresh stay at -1.
                        earliest[i] = earliest[i] < 0 && fresh[i] && shows[i]() ? frame : earliest[i];
                    }
                    // Several steps can be reached on one frame. If HUD back and camera back both
                    // hold at frame 300, both get 300.
                    while (frames.Count < steps.Length && shows[frames.Count]())
                    {
                        frames.Add(frame);
                    }
                }
                // The message names the first step never reached.
                Assert.True(frames.Count == steps.Length, "never shown: " + (frames.Count < steps.Length ? steps[frames.Count] : ""));
                for (int i = 0; i < steps.Length; i++)
                {
                    // A fresh step must not show before its turn. For example, if the line showed
                    // at frame 40 but the camera arrived at 50, then earliest is 40 and frames is
                    // 50, and this fails.
                    Assert.True(!fresh[i] || earliest[i] == frames[i], steps[i] + " showed before its turn");
                }
                // The line comes within 3 frames of the camera arriving, and the player reaches
                // the steps 118 to 122 frames after the line.
                Assert.InRange(frames[2] - frames[1], 0, 3);
                Assert.InRange(frames[3] - frames[2], 118, 122);
                // The cinematic marks itself seen in the save and hides both its zone and its
                // root.
                Assert.Contains("<Event>Level_002_ShrineCinematicSeen</Event>", game.SaveXml());
                Assert.False(GameRun.Active("ShrineCinematicZone"));
                Assert.False(GameRun.Active("ShrineCinematic"));
                // A second later the bar's tween is back at its start.
                game.Run("wait 1");
                Assert.Equal(0f, bar.tweenFactor);
                // The top bar came in from above the screen and went back out.
                Assert.Equal(320f, barLowest);
                Assert.Equal(400f, bar.transform.localPosition.y);
            }
        }

        [Fact]
        public void SlowMotionHoldsForItsTimeThroughAPauseThenRestoresTheTimeScale()
        {
            using (GameRun game = GameRun.Travel("Level_002"))
            {
                StartCinematic(game);
                // Plays frames until slow motion starts, at most 900.
                for (int frame = 0; frame < 900 && Time.timeScale == 1f; frame++)
                {
                    game.Run("frames 1");
                }
                Assert.Equal(0.25f, Time.timeScale);
                // Pausing sets the time scale to 0, and resuming restores 0.25 rather than 1.
                game.Run("wait 0.5", "click " + HUD + "buttonPauseCollider");
                Assert.Equal(0f, Time.timeScale);
                game.Run("wait 2", "click UIPauseWindow/resumeGameButton", "frames 1");
                Assert.Equal(0.25f, Time.timeScale);
                int slow = 0;
                // Counts the frames still slowed after the resume. A count of 26 to 32 shows the
                // two paused seconds did not use up the hold.
                for (; slow < 120 && Time.timeScale == 0.25f; slow++)
                {
                    game.Run("frames 1");
                }
                Assert.InRange(slow, 26, 32);
                Assert.Equal(1f, Time.timeScale);
                // Normal time returns while the cinematic still runs, and gameplay returns within
                // the next second.
                Assert.Equal(GameManager.GameplayState.CINEMATIC, GameManager.GetGameplayState());
                game.Run("wait 1");
                Assert.Equal(GameManager.GameplayState.GAMEPLAY, GameManager.GetGameplayState());
                Assert.Equal(1f, Time.timeScale);
            }
        }

        [Fact]
        public void TheLetterInTheRiceBundleSetsTheMonkLeadingToTheLordsChestWaitingForThePlayerAndTheOpenedChestKeepsIt()
        {
            using (GameRun game = GameRun.Travel("Level_A_AkoCastle"))
            {
                Backpack pack = PlayerController.Instance.GetComponent<Backpack>();
                CharacterComponent monk = GameRun.Find<CharacterComponent>("Npc_Monk");
                LootHolder chest = GameRun.Find<LootHolder>("LockedChest");
                // The monk's post before the letter is found.
                Vector3 post = monk.transform.position;
                // Picking up the rice bundle adds the letter and sets the monk guiding, but he
                // stays at his post.
                game.Run("tapon RiceBundle", "wait 2");
                Assert.NotNull(pack.GetQuestItemById(Scenes.LETTER));
                Assert.True(monk.IsGuiding);
                Assert.Equal(post, monk.transform.position);
                // The player comes near, then stays behind: the monk leads, stops 4 m off, turned to him, and waits.
                game.Run("tapon Npc_Monk/approachingTransform", "wait 4.5");
                Vector3 toPlayer = PlayerController.Instance.transform.position - monk.transform.position;
                // The angle is measured on the ground plane, since the y part of the direction is
                // dropped.
                Assert.InRange(toPlayer.magnitude, 4f, 4.5f);
                Assert.InRange(Vector3.Angle(monk.transform.forward, new Vector3(toPlayer.x, 0f, toPlayer.z)), 0f, 5f);
                Vector3 waiting = monk.transform.position;
                // He has moved 2 to 4 m and, one second later, has not moved.
                Assert.InRange((waiting - post).magnitude, 2f, 4f);
                game.Run("wait 1");
                Assert.Equal(waiting, monk.transform.position);
                // The chest's private locked field is read by name.
                Assert.True((bool)SceneBuilder.Get(chest, "locked"));

                // Reaching the chest ends the guiding, returns the monk within 1 m of Point1 and
                // unlocks the chest, and the letter is still carried.
                game.Run("tapon LockedChest/approachingTransform", "wait 6");
                Assert.False(monk.IsGuiding);
                Assert.InRange((monk.transform.position - GameObject.Find("MonkRoute/Point1").transform.position).magnitude, 0f, 1f);
                Assert.False((bool)SceneBuilder.Get(chest, "locked"));
                Assert.NotNull(pack.GetQuestItemById(Scenes.LETTER));
                // Opening the chest leaves exactly one collectable in the scene and removes the
                // letter from the backpack.
                game.Run("tapon LockedChest", "wait 4");
                Assert.Single(Object.FindObjectsOfType<DumbCollectableItemComponent>());
                Assert.Null(pack.GetQuestItemById(Scenes.LETTER));

                // A lockpick that works on the lord's lock is recorded.
                PlayerComponent.Instance.SkillPickLock = 150;
                // Uses the item in slot B3 from its description window; the log must hold this
                // level's lordsChestPicked event.
                game.Run("click UIHudWindow/buttonPlayerSheetCollider", "frames 2", "click UIPlayerSheetWindow/itemSlotGrid/B3",
                    "click UIItemDescriptionWindow/playersheetButtonsContainer/useButton", "frames 2");
                Assert.Contains("[DDNA] event lordsChestPicked {\"level\":\"Level_A_AkoCastle\"}", game.Log.ToString());
            }
        }

        [Fact]
        public void TheGestureLessonDoneSlidesTheWestWallOpenWhichIsToldOnceOpen()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Transform wall = GameObject.Find("SlidingWall/Wall").transform;
                Vector3 shut = wall.position;
                // The wall stays shut through the lesson's start, the sentry tap, the swipe and
                // the tap on the player.
                game.Run("tapon GestureTutorial", "wait 2", "tapon Enemy_Sentry", "wait 1.5");
                Assert.Equal(shut, wall.position);
                game.Run("swipe 500 300 800 300", "wait 4.5", "tapon Player", "wait 0.5");
                Assert.Equal(shut, wall.position);
                // The double tap finishes the lesson, and the wall moves at once. The notification
                // shows only once the wall stands at WallOpen, within the next 1.5 seconds.
                game.Run("doubletap 900 200", "wait 0.5");
                Assert.NotEqual(shut, wall.position);
                Assert.False(GameRun.Active(TOP_NOTIFICATION));
                game.Run("wait 1.5");
                Assert.True(GameObject.Find("SlidingWall/WallOpen").transform.position == wall.position);
                Assert.True(GameRun.Active(TOP_NOTIFICATION));
                Assert.Equal("The west wall has slid open.", GameRun.Find<UILabel>("UINotifyWindow/topNotificationLabel").text);
            }
        }

        [Fact]
        public void LowKiLetsThePlayerLeaveAFightStrikingHarderAndTheFirstWavePutsHimOnHisSpawnWithFullKi()
        {
            using (GameRun game = new GameRun())
            {
                // Starts the arena's survival mode and opens the debug window through the hack
                // collider.
                game.Run("wait 4.5", "click UIMainMenuWindow/ButtonArena", "wait 1", "click UIArenaMenuWindow/ButtonSurvival", "click " + HUD + "buttonHackCollider");
                PlayerComponent player = PlayerComponent.Instance;
                // Seven SubtractKi clicks leave health at 30 to 31 with attack power 60. One more
                // click raises attack power to 90 and allows the exit-combat button.
                for (int i = 0; i < 7; i++)
                {
                    game.Run("click UIDebugWindow/SubtractKi");
                }
                Assert.InRange(player.GetHealth(), 30f, 31f);
                Assert.Equal(60f, player.AttackPower);
                game.Run("click UIDebugWindow/SubtractKi", "click " + HUD + "buttonHackCollider", "frames 1");
                Assert.Equal(90f, player.AttackPower);
                Assert.True(HudManager.Instance.CanShowExitCombatButton);

                game.Run("key A 1");
                Vector3 view = GameObject.Find("ArenaEvents/transformToTeleport").transform.position;
                // After the key input the camera is more than 1 m from the teleport point.
                Assert.True((Camera.main.transform.position - view).magnitude > 1f);
                SpawnerComponent wave = GameRun.Find<SpawnerComponent>("ArenaModeController/Wave1");
                // For up to 120 frames the player stays away from the spawn until Wave1 activates.
                // Then he stands on the spawn, the camera is at the teleport point, and health is
                // back at 100.
                for (int frame = 0; frame < 120 && !wave.IsActivated(); frame++)
                {
                    Assert.True((player.transform.position - Scenes.SPAWN_POSITION).magnitude > 1f);
                    game.Run("frames 1");
                }
                Assert.Equal(Scenes.SPAWN_POSITION, player.transform.position);
                Assert.InRange((Camera.main.transform.position - view).magnitude, 0f, 0.05f);
                Assert.Equal(100f, player.GetHealth());
                // Tapping a spawned ronin's chest puts the player in combat with the exit-combat
                // button shown.
                game.Run("tapon Ronin(Clone)/chestFrontPivot", "wait 0.5");
                Assert.True(player.InCombatMode);
                Assert.True(GameRun.Active(HUD + "buttonExiteCombat"));
            }
        }

        [Fact]
        public void TheChallengerTeachesTheDuelBlockParryDodgeAndStrikeThenTheAiFightsItOneOnOne()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                EnemyComponent challenger = GameRun.Find<EnemyComponent>("Enemy_2");
                EnemyComponent bystander = GameRun.Find<EnemyComponent>("Enemy_1");
                PlayerComponent hero = PlayerComponent.Instance;
                AttritionData blade = hero.PrimaryWeapon.Item.AttritionData;
                // Durability and health before the lesson, compared after its blows.
                float durability = blade.CurrentDurability;
                float health = hero.GetHealth();
                // Round the foes' sight into the challenge's zone.
                game.Run("tapon CheckPoint_1", "wait 3", "tap 808 188", "wait 1", "tapon DuelCinematic");
                // The challenger is unaware on entering the zone, then strikes within six seconds
                // in the cinematic state, 1 to 2 m from the player.
                Assert.False(challenger.IsAwareOfAnEnemy());
                Assert.True(game.Until(() => challenger.IsSetToAnAttackState(), 6f), "the challenger strikes");
                Assert.Equal(GameManager.GameplayState.CINEMATIC, GameManager.GetGameplayState());
                Vector3 between = challenger.transform.position - hero.transform.position;
                Assert.InRange(between.magnitude, 1f, 2f);
                Assert.False(bystander.IsCharacterHostile(hero));
                // The bit for the area named Jump must be cleared from the challenger's NavMesh
                // mask.
                Assert.Equal(0, challenger.GetComponent<UnityEngine.AI.NavMeshAgent>().areaMask & 1 << UnityEngine.AI.NavMesh.GetAreaFromName("Jump"));
                Assert.True(game.Until(() => !challenger.IsSetToAnAttackState(), 2f));
                // After the strike the player faces the challenger within 5 degrees, and each
                // holds the other as lock target. The challenger is the AI manager's duel enemy,
                // and no health has been lost.
                Assert.InRange(Vector3.Angle(hero.transform.forward, challenger.transform.position - hero.transform.position), 0f, 5f);
                Assert.True(challenger.IsAwareOfAnEnemy() && hero.HasLockTargetOf(challenger) && challenger.HasLockTargetOf(hero));
                Assert.Same(challenger, AIManager.Instance.GetEnemyOnDuel());
                Assert.Equal(health, hero.GetHealth());
                Assert.False(GameRun.Active(HUD + "containerCombat/parryIconPrefab(Clone)"), "no parry icon in the lesson");

                // A tap on the player's waist blocks: the challenger goes to Hit, and blocked
                // blows bring durability under half plus 1, so a starting 100 must drop below 51.
                game.Run("tapon Player/waist");
                Assert.True(game.Until(() => challenger.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Hit"), 2f), "the block staggers him");
                Assert.True(game.Until(() => blade.CurrentDurability < durability / 2f + 1f, 3f), "the blocked blows nick the blade");
                // Waits for the perfect-parry window, then taps the challenger's head, which stuns
                // him.
                Assert.True(game.Until(() => challenger.CanReceivePerfectParry(), 3f));
                game.Run("tapon Enemy_2/headPivot");
                Assert.True(game.Until(() => challenger.CharacterController.IsStunned(), 2f), "a parried blow stuns the challenger");
                // A double tap dodges, seen two frames later.
                game.Run("wait 1", "doubletap 900 360", "frames 2");
                Assert.True(PlayerController.Instance.IsDodging());
                game.Run("wait 1", "swipe 500 300 800 300");
                // The swipe's strike is parried, so the player gets the parry penalty and the
                // challenger keeps full health.
                Assert.True(game.Until(() => hero.IsOverParryNegativeEffect(), 2f), "the challenger parries the strike");
                Assert.Equal(challenger.TotalHealth, challenger.GetHealth());
                Assert.True(game.Until(() => GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY, 3f));
                Assert.True(GameRun.Active(HUD + "buttonExiteCombat"));

                // The duel: the challenger's blows land now, the other ronin stays out of it.
                Assert.True(game.Until(() => hero.GetHealth() < health, 8f));
                Assert.False(bystander.IsAwareOfAnEnemy());
                // After the lesson the challenger no longer parries every attack, and the log
                // holds no exception.
                Assert.False(challenger.ParryAllAttacksOnCinematic);
                Assert.DoesNotContain("Exception", game.Log.ToString());
            }
        }

        [Fact]
        public void ThePassageCinematicFadesToTheSlidingWallTurnsTheArrowAndMovesTheLevelsSpawnToTheWall()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                // Fade sprite alpha: 0 is clear, 1 fully faded.
                SpriteRenderer fade = CameraController.Instance.FadeEffectSpriteRenderer;
                Transform camera = Camera.main.transform;
                Transform wall = GameObject.Find("SlidingWall/Wall").transform;
                Vector3 closed = wall.position;
                Assert.Equal(0f, fade.color.a);
                game.Run("tapon PassageCinematic");
                // The fade out takes at most 3 seconds and the fade in at most 2 more, and the
                // camera then stands at WallView.
                Assert.True(game.Until(() => fade.color.a == 1f, 3f), "faded out");
                Assert.Equal(GameManager.GameplayState.CINEMATIC, GameManager.GetGameplayState());
                Assert.True(game.Until(() => fade.color.a == 0f, 2f), "faded in");
                Assert.InRange((GameObject.Find("PassageCinematic/WallView").transform.position - camera.position).magnitude, 0f, 0.01f);
                // Back in gameplay, the wall is at WallOpen and the first SFX player is at the
                // wall's closed spot. The arrow's current checkpoint is CheckPoint_1.
                Assert.True(game.Until(() => GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY, 3f));
                Assert.InRange((GameObject.Find("SlidingWall/WallOpen").transform.position - wall.position).magnitude, 0f, 0.01f);
                Assert.Equal(closed, GameObject.Find("IndependentSFXPlayers/SFXPlayer0").transform.position);
                Assert.Equal(GameObject.Find("CheckPoint_1").GetComponent<ArrowCheckpoint>(), SceneBuilder.Get(ArrowController.Instance, "currentArrowCheckpoint"));
                game.Run("wait 2");
                // Two seconds on, the camera is 9 to 13 m from the player.
                Assert.InRange((camera.position - PlayerController.Instance.transform.position).magnitude, 9f, 13f);

                // A restart spawns the player at the sliding wall, so the cinematic moved the
                // level's spawn.
                game.Run("click " + HUD + "buttonPauseCollider", "click UIPauseWindow/ButtonRestart", "wait 4");
                Assert.Equal(Scenes.SLIDING_WALL_POSITION, PlayerController.Instance.transform.position);
            }
        }

        [Fact]
        public void TheLessonDoneFirstSlidesTheWallAndLeavesThePassageCinematicToItsZone()
        {
            using (GameRun game = GameRun.Travel("Level_001"))
            {
                Transform camera = Camera.main.transform;
                // The lesson is finished first, so the wall is already open and told before the
                // passage.
                game.Run("tapon GestureTutorial", "wait 2", "tapon Enemy_Sentry", "wait 1.5", "swipe 500 300 800 300", "wait 4.5", "tapon Player", "wait 0.5",
                    "doubletap 900 200", "wait 2");
                Assert.Equal("The west wall has slid open.", GameRun.Find<UILabel>("UINotifyWindow/topNotificationLabel").text);
                Assert.Equal(GameManager.GameplayState.GAMEPLAY, GameManager.GetGameplayState());
                // With the wall already open, the passage cinematic still runs when its zone is
                // entered. The camera goes to WallView, gameplay returns, and the camera then
                // follows the player from more than 9 m.
                game.Run("tapon PressurePlate", "wait 2", "tapon PassageCinematic");
                Assert.True(game.Until(() => GameManager.GetGameplayState() == GameManager.GameplayState.CINEMATIC, 2f));
                Assert.True(game.Until(() => (GameObject.Find("PassageCinematic/WallView").transform.position - camera.position).magnitude < 0.01f, 2f), "the view of the wall");
                Assert.True(game.Until(() => GameManager.GetGameplayState() == GameManager.GameplayState.GAMEPLAY, 3f));
                Assert.True(game.Until(() => (camera.position - PlayerController.Instance.transform.position).magnitude > 9f, 4f), "the bird view follows the player");
            }
        }

        [Fact]
        public void TheMonksCounselTalksTeachesSwimmingOpensKaihinShowsHowToWalkThenTellsTheOpening()
        {
            using (GameRun game = new GameRun())
            {
                // Every Open map point from Kaihin's gameState on becomes Closed, and the text
                // before it is kept unchanged.
                string save = Resources.Load<TextAsset>("xml/GodStateData").text;
                int kaihin = save.IndexOf("<gameState>Level_B_Kaihin</gameState>");
                game.WriteSave(save.Substring(0, kaihin) + save.Substring(kaihin).Replace("<mapPointState>Open</mapPointState>", "<mapPointState>Closed</mapPointState>"));
                // Continue loads the edited save before the counsel zone is entered.
                game.Run("wait 5", "click UIMainMenuWindow/goButtonContinue", "wait 3", "tapon CounselCinematic");
                Assert.True(game.Until(() => Bubble() == "Welcome home to Ako, samurai.", 5f), "the player talks with the monk");
                Assert.True(game.Until(() => GameRun.Find<UILabel>(HUD + "extendedDialogue/textLabel")?.text == "The harbour of Kaihin waits for you. Learn to swim before you go.", 6f));
                // The world map button is hidden while the extended dialogue runs.
                Assert.False(GameRun.Active(HUD + "worldMapButton"), "the vendors' buttons put away");
                Assert.True(game.Until(() => GameRun.Find<UILabel>(SIDE_PAGE)?.text == "1/2", 4f), "the side tutorial shows how to walk");
                // By page 1/2 swimming is learnt, Kaihin's point is logged as Open and is the
                // world map's next state.
                Assert.Equal("Skill learnt: Swimming", ((UILabel)SceneBuilder.Get(GameRun.Find<UINotifyWindow>("UINotifyWindow"), "topNotificationLabel")).text);
                Assert.Contains(SkillData.IdEnum.Swimming, PlayerComponent.Instance.UnlockedSkillsIds);
                Assert.Contains("[WorldMapManager] Map point Level_B_Kaihin is now Open", game.Log.ToString());
                Assert.Equal(GameState.STATE.Level_B_Kaihin, WorldMapManager.Instance.GetNext());
                Assert.True(game.Until(() => GameRun.Find<UILabel>(SIDE_PAGE).text == "2/2", 3f), "then how to run");
                // After page 2/2 the opening cutscene scene loads with Kaihin as the last
                // nextLevel parameter.
                Assert.True(game.Until(() => SceneManager.GetActiveScene().name == "Cutscene_1_Opening", 2f));
                Assert.Equal("Level_B_Kaihin", GameRun.Params("sceneLoaded").Last()["nextLevel"].ToString());
                // The save then holds swimming among the unlocked skills and Kaihin's point as
                // Open.
                string saved = game.SaveXml();
                Assert.Contains("<UnlockedSkills>Swimming</UnlockedSkills>", saved);
                Assert.Matches("<gameState>Level_B_Kaihin</gameState>\\s*<mapPointState>Open</mapPointState>", saved);
            }
        }
    }
}
