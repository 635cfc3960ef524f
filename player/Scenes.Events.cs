// The events part of a level: in Level_002 the hidden shrine east of the spawn, whose collider events greet the player and open
// its gate for good, and the shrine cinematic (a GameActionsComposer started by an event) with its camera moves and slow motion.
using System;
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

        private static void Event(ColliderEventTrigger trigger, EventIdEnum id, bool activate)
        {
            SceneBuilder.Set(trigger, "eventId", id);
            SceneBuilder.Set(trigger, "activate", activate);
        }

        private static T Handler<T>(GameObject holder, EventIdEnum id) where T : MonoBehaviour
        {
            return SceneBuilder.Set(holder.AddComponent<T>(), "eventId", id);
        }
    }
}
