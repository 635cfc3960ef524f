// The events part of a level: in Level_002 the hidden shrine east of the spawn, whose collider events greet the player and open
// its gate for good, and the shrine cinematic (a GameActionsComposer started by an event) with its camera moves and slow motion;
// the event chains of Akō Castle (the monk's errand), Level_001 (the west wall) and the dojo's arena, set up by those parts.
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EventsSystem;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        public static readonly Vector3 SHRINE_ZONE_POSITION = new Vector3(8f, 0f, -3f);
        public static readonly Vector3 SHRINE_CINEMATIC_ZONE_POSITION = new Vector3(13f, 0f, -3f);
        public static readonly Vector3 SHRINE_STEPS_POSITION = new Vector3(15f, 0f, -3f);
        public const string LETTER = "Q_Letter";

        static partial void LevelEvents(SceneBuilder scene, UIManager ui, GameObject player)
        {
            if (SceneManager.GetActiveScene().name != GameState.STATE.Level_002.ToString())
            {
                return;
            }
            GameObject shrine = scene.Object("Shrine", null);
            shrine.transform.position = new Vector3(16f, 0f, -3f);
            GameObject gate = scene.Object("ShrineGate", null, typeof(BoxCollider));
            gate.transform.position = new Vector3(11f, 0f, -3f);
            gate.GetComponent<BoxCollider>().size = new Vector3(0.3f, 3f, 3f);

            // Walking into the shrine's zone: a greeting, a line and a secret each time; the gate opens for good (a saved event).
            GameObject zone = Zone(scene, "ShrineZone", SHRINE_ZONE_POSITION, null, typeof(ColliderEventTrigger), typeof(ColliderEventTrigger));
            ColliderEventTrigger[] triggers = zone.GetComponents<ColliderEventTrigger>();
            Event(triggers[0], EventIdEnum.Level_002_ShrineReached, false);
            Event(triggers[1], EventIdEnum.Level_002_ShrineGateOpened, true);
            GameObject cinematicZone = Zone(scene, "ShrineCinematicZone", SHRINE_CINEMATIC_ZONE_POSITION, shrine.transform, typeof(ColliderEventTrigger));
            Event(cinematicZone.GetComponent<ColliderEventTrigger>(), EventIdEnum.Level_002_ShrineCinematicStart, false);
            // Closed under the shrine until the gate opens; replayed in EventIdEnum's order, a seen cinematic closes it again.
            cinematicZone.SetActive(false);

            GameObject handlers = scene.Object("ShrineEvents", null);
            ShowNotificationHandler notification = Handler<ShowNotificationHandler>(handlers, EventIdEnum.Level_002_ShrineReached);
            SceneBuilder.Set(notification, "type", Enum.Parse(SceneBuilder.Get(notification, "type").GetType(), "Top"));
            SceneBuilder.Set(notification, "text", "The forgotten shrine of Ako");
            SceneBuilder.Set(notification, "time", 3f);
            PlaySimpleDialogueEventHandler line = Handler<PlaySimpleDialogueEventHandler>(handlers, EventIdEnum.Level_002_ShrineReached);
            SceneBuilder.Set(line, "targetCharacter", player.GetComponent<PlayerComponent>());
            SceneBuilder.Set(line, "text", "Incense still burns here...");
            SceneBuilder.Set(line, "time", 2f);
            Handler<TriggerStatisticsEventHandler>(handlers, EventIdEnum.Level_002_ShrineReached).StatisticToTrigger = StatisticsManager.StatisticTriggerType.Secret;
            ActivateDeactivateObjectsEventHandler opened = Handler<ActivateDeactivateObjectsEventHandler>(handlers, EventIdEnum.Level_002_ShrineGateOpened);
            SceneBuilder.Set(opened, "objectsToActivate", new[] { cinematicZone });
            SceneBuilder.Set(opened, "objectsToDeactivate", new[] { zone, gate });
            ActivateDeactivateObjectsEventHandler seen = Handler<ActivateDeactivateObjectsEventHandler>(handlers, EventIdEnum.Level_002_ShrineCinematicSeen);
            SceneBuilder.Set(seen, "objectsToActivate", new GameObject[0]);
            SceneBuilder.Set(seen, "objectsToDeactivate", new[] { cinematicZone });
            SceneBuilder.Set(Handler<ActivateComposerEventHandler>(handlers, EventIdEnum.Level_002_ShrineCinematicStart), "composerToActivate", ShrineCinematic(scene, player, shrine.transform));
        }

        /// <summary>The shrine cinematic: bars and HUD off, the camera to the shrine, a line, the player on its steps, then back,
        /// a slow-motion breath, its event marked seen and the game saved.</summary>
        private static GameActionsComposer ShrineCinematic(SceneBuilder scene, GameObject player, Transform shrine)
        {
            GameObject root = scene.Object("ShrineCinematic", null, typeof(GameActionsComposer));
            GameObject steps = scene.Object("Steps", root.transform, typeof(GameAction), typeof(GroupGameAction));
            Transform view = scene.Object("ShrineView", root.transform).transform;
            view.position = new Vector3(11f, 3f, -7f);
            view.LookAt(shrine.position + Vector3.up);
            Transform stairs = scene.Object("ShrineSteps", root.transform).transform;
            stairs.position = SHRINE_STEPS_POSITION;

            Step<ShowCinematicBarsGameAction>(scene, steps, "ShowBars");
            Step<ActiveHudGameAction>(scene, steps, "HudOff");
            MoveCameraGameAction toShrine = Step<MoveCameraGameAction>(scene, steps, "CameraToShrine");
            SceneBuilder.Set(toShrine, "target", view);
            SceneBuilder.Set(toShrine, "smoothFactor", 3f);
            PlaySimpleDialogGameAction line = Step<PlaySimpleDialogGameAction>(scene, steps, "Line");
            SceneBuilder.Set(line, "targetCharacter", player.GetComponent<PlayerComponent>());
            SceneBuilder.Set(line, "text", "Lord Asano prayed here before his fall.");
            SceneBuilder.Set(line, "time", 2f);
            MoveCharacterGameAction move = Step<MoveCharacterGameAction>(scene, steps, "PlayerToSteps");
            SceneBuilder.Set(move, "abstractCharacterController", player.GetComponent<PlayerController>());
            SceneBuilder.Set(move, "target", stairs);
            Step<CloseCinematicBarsGameAction>(scene, steps, "CloseBars");
            SceneBuilder.Set(Step<ActiveHudGameAction>(scene, steps, "HudOn"), "active", true);
            MoveCameraGameAction back = Step<MoveCameraGameAction>(scene, steps, "CameraBack");
            SceneBuilder.Set(back, "useCameraPrevious", true);
            SceneBuilder.Set(back, "smoothFactor", 3f);
            SlowMotionGameAction slow = Step<SlowMotionGameAction>(scene, steps, "SlowMotion");
            SceneBuilder.Set(slow, "duration", 1f);
            SceneBuilder.Set(slow, "alternateTimeScale", 0.25f);
            SceneBuilder.Set(slow, "immediate", true);
            SceneBuilder.Set(slow, "transitionFromAlternateImmediate", true);
            EventTriggerGameAction seen = Step<EventTriggerGameAction>(scene, steps, "MarkSeen");
            SceneBuilder.Set(seen, "eventId", EventIdEnum.Level_002_ShrineCinematicSeen);
            SceneBuilder.Set(seen, "activate", true);
            // The event step marks its event only after it is done: the save waits out the slow-motion breath.
            SceneBuilder.Set(Step<TimerGameAction>(scene, steps, "Wait"), "time", 1f);
            Step<SavePersistenceGameAction>(scene, steps, "Save");
            return root.GetComponent<GameActionsComposer>();
        }

        /// <summary>Akō Castle's errand: the rice bundle hides Lord Asano's sealed letter, whose receipt sets the monk leading the player
        /// to the lord's chest (turning to him whenever he lags) and unlocks it there; the chest opened, the letter is left in it.
        /// A lockpick that works on its lock is recorded for analytics.</summary>
        private static void AkoCastleEvents(SceneBuilder scene, GameObject player, GameObject monk, GameObject chest, GameObject bundle)
        {
            GiveItem letter = bundle.AddComponent<GiveItem>();
            SceneBuilder.Set(letter, "items", new[] { LETTER });
            SceneBuilder.Set(letter, "giveTrigger", Enum.Parse(SceneBuilder.Get(letter, "giveTrigger").GetType(), "SmartObjectEndInteraction"));
            SceneBuilder.Set(letter, "isQuest", true);
            // The monk's route: beside the chest, one point on the way; a guide walks it once.
            PatrolRoute route = Route(scene, "MonkRoute", PatrolRoute.IterationTypeEnum.One_Shot, 0f, new Vector3(-2f, 0f, -7.5f), new Vector3(-4.5f, 0f, -9f));
            monk.AddComponent<BehaviorTree>().Branches.Add(new Task[] { new IsGuiding(), new GuideRoute() });

            CharacterComponent guide = monk.GetComponent<CharacterComponent>();
            Backpack backpack = player.GetComponent<Backpack>();
            GameObject events = scene.Object("AkoCastleEvents", null);
            ReceivedQuestItemEventTrigger received = Event(events.AddComponent<ReceivedQuestItemEventTrigger>(), EventIdEnum.Level_A_AkoCastle_LetterReceived, false);
            SceneBuilder.Set(received, "questItemId", LETTER);
            SceneBuilder.Set(received, "backpackToObserve", backpack);
            ActiveRouteGuideEventHandler lead = Handler<ActiveRouteGuideEventHandler>(events, EventIdEnum.Level_A_AkoCastle_LetterReceived);
            SceneBuilder.Set(lead, "characterComponent", guide);
            SceneBuilder.Set(lead, "characterWillBeGuided", player.GetComponent<PlayerComponent>());
            SceneBuilder.Set(lead, "routeToGuide", route);
            SceneBuilder.Set(lead, "maxDistanceToGuide", 4f);
            SceneBuilder.Set(Event(events.AddComponent<RouteGuideLostGuidedEventTrigger>(), EventIdEnum.Level_A_AkoCastle_MonkWaits, false), "characterToObserve", guide);
            RotateToTransformEventHandler turn = Handler<RotateToTransformEventHandler>(events, EventIdEnum.Level_A_AkoCastle_MonkWaits);
            SceneBuilder.Set(turn, "characterComponent", monk.GetComponent<AbstractCharacterController>());
            SceneBuilder.Set(turn, "transformToLook", player.transform);
            SceneBuilder.Set(Event(events.AddComponent<RouteGuideEndedGuideEventTrigger>(), EventIdEnum.Level_A_AkoCastle_MonkGuideEnded, false), "characterToObserve", guide);
            SceneBuilder.Set(Handler<LootHolderEventHandler>(events, EventIdEnum.Level_A_AkoCastle_MonkGuideEnded), "lootHolderTarget", chest.GetComponent<SmartObjects.LootHolder>());

            SmartObjectCallbackEventTrigger opened = Event(events.AddComponent<SmartObjectCallbackEventTrigger>(), EventIdEnum.Level_A_AkoCastle_LordsChestOpened, false);
            SceneBuilder.Set(opened, "smartObject", chest.GetComponent<SmartObjects.SmartObject>());
            SceneBuilder.Set(opened, "callbackType", Enum.Parse(SceneBuilder.Get(opened, "callbackType").GetType(), "On_End_Interaction"));
            RemoveQuestItemEventHandler leave = Handler<RemoveQuestItemEventHandler>(events, EventIdEnum.Level_A_AkoCastle_LordsChestOpened);
            SceneBuilder.Set(leave, "questItemId", LETTER);
            SceneBuilder.Set(leave, "targetBackpack", backpack);
            SceneBuilder.Set(Event(events.AddComponent<KeyLogicActivatedByEventTrigger>(), EventIdEnum.Level_A_AkoCastle_LordsChestPicked, false), "objectToObserve", chest.GetComponent<KeyToActivateLogic>());
            RecordAnalyticsEventHandler record = Handler<RecordAnalyticsEventHandler>(events, EventIdEnum.Level_A_AkoCastle_LordsChestPicked);
            SceneBuilder.Set(record, "analyticsEventName", "lordsChestPicked");
            SceneBuilder.Set(record, "analyticsEventParameters", Records(record, "analyticsEventParameters", new[] { new object[] { "name", "level", "value", "Level_A_AkoCastle" } }));
        }

        /// <summary>Level_001's lesson: the gesture tutorial done slides the west wall open, and the wall open is told.</summary>
        private static void WestWallEvents(SceneBuilder scene)
        {
            // The gesture tutorial's composer holds its steps.
            GameActionsComposer lesson = scene.Find<WaitLockEnemyGameAction>().transform.root.GetComponent<GameActionsComposer>();
            ObjectDisplacer wall = scene.Find<ObjectDisplacer>();
            GameObject events = scene.Object("WestWallEvents", null);
            ComposerEventTrigger done = Event(events.AddComponent<ComposerEventTrigger>(), EventIdEnum.Level_001_LessonDone, false);
            SceneBuilder.Set(done, "theComposer", lesson);
            SceneBuilder.Set(done, "callbackType", Enum.Parse(SceneBuilder.Get(done, "callbackType").GetType(), "On_Done"));
            SceneBuilder.Set(Handler<ObjectDisplacerEventHandler>(events, EventIdEnum.Level_001_LessonDone), "targetObjectDisplacer", wall);
            SceneBuilder.Set(Event(events.AddComponent<ObjectDisplacerEventTrigger>(), EventIdEnum.Level_001_WestWallOpened, false), "objectDisplacerToObserve", wall);
            ShowNotificationHandler told = Handler<ShowNotificationHandler>(events, EventIdEnum.Level_001_WestWallOpened);
            SceneBuilder.Set(told, "type", Enum.Parse(SceneBuilder.Get(told, "type").GetType(), "Top"));
            SceneBuilder.Set(told, "text", "The west wall has slid open.");
            SceneBuilder.Set(told, "time", 3f);
        }

        /// <summary>The dojo's arena: the first wave coming in puts the player on his spawn, the camera over it as at the start, his Ki
        /// full; his Ki under 30 lets him leave a fight (the HUD's exit button) and makes him strike harder.</summary>
        private static void ArenaEvents(SceneBuilder scene, GameObject player)
        {
            PlayerComponent samurai = player.GetComponent<PlayerComponent>();
            GameObject events = scene.Object("ArenaEvents", null);
            SpawnerCallbackEventTrigger start = Event(events.AddComponent<SpawnerCallbackEventTrigger>(), EventIdEnum.Ako_Dojo_WaveStart, false);
            SceneBuilder.Set(start, "spawner", ((SpawnerComponent[])SceneBuilder.Get(scene.Find<ArenaModeController>(), "gangFightWaves"))[0]);
            SceneBuilder.Set(start, "callbackType", Enum.Parse(SceneBuilder.Get(start, "callbackType").GetType(), "On_Activated"));
            MoveObjectEventHandler back = Handler<MoveObjectEventHandler>(events, EventIdEnum.Ako_Dojo_WaveStart);
            SceneBuilder.Set(back, "objectToMove", player.transform);
            SceneBuilder.Set(back, "targetTransform", ((Transform[])SceneBuilder.Get(scene.Find<PlayerSpawnerComponent>(), "spawnPositions"))[0]);
            TeleportCameraEventHandler view = Handler<TeleportCameraEventHandler>(events, EventIdEnum.Ako_Dojo_WaveStart);
            ((Transform)SceneBuilder.Get(view, "transformToTeleport")).position = scene.Find<CameraController>().transform.position;
            ChangeHealthableEventHandler heal = Handler<ChangeHealthableEventHandler>(events, EventIdEnum.Ako_Dojo_WaveStart);
            SceneBuilder.Set(heal, "targetHealthable", samurai);
            SceneBuilder.Set(heal, "ki", 100f);

            KiMetricEventTrigger low = Event(events.AddComponent<KiMetricEventTrigger>(), EventIdEnum.Ako_Dojo_KiLow, false);
            SceneBuilder.Set(low, "healthableToObserve", samurai);
            SceneBuilder.Set(low, "kiMetric", 30f);
            SceneBuilder.Set(Handler<CombatHudEventHandler>(events, EventIdEnum.Ako_Dojo_KiLow), "canShowExitCombatButton", true);
            ChangeCharacterTechniqueEventHandler stronger = Handler<ChangeCharacterTechniqueEventHandler>(events, EventIdEnum.Ako_Dojo_KiLow);
            SceneBuilder.Set(stronger, "character", samurai);
            SceneBuilder.Set(stronger, "changeAttackPower", true);
            SceneBuilder.Set(stronger, "attackPower", 90f);
        }

        // A cinematic step: a child of the group with its GameAction and the step's component.
        private static T Step<T>(SceneBuilder scene, GameObject group, string name) where T : Component
        {
            return scene.Object(name, group.transform, typeof(GameAction), typeof(T)).GetComponent<T>();
        }

        // A 3x2x3 m trigger zone on the ground, out of the taps' raycasts; one under a parent stays closed until it is opened.
        private static GameObject Zone(SceneBuilder scene, string name, Vector3 position, Transform parent, params Type[] components)
        {
            GameObject zone = Trigger(scene, name, position, new Vector3(3f, 2f, 3f), "Ignore Raycast", parent);
            foreach (Type component in components)
            {
                zone.AddComponent(component);
            }
            return zone;
        }

        private static T Event<T>(T trigger, EventIdEnum id, bool activate) where T : MonoBehaviour
        {
            SceneBuilder.Set(trigger, "eventId", id);
            return SceneBuilder.Set(trigger, "activate", activate);
        }

        private static T Handler<T>(GameObject holder, EventIdEnum id) where T : MonoBehaviour
        {
            return SceneBuilder.Set(holder.AddComponent<T>(), "eventId", id);
        }
    }
}
