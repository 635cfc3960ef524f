// The combat part of the levels: enemies as their prefab holds them, the player's flank spots, and the level's foes: two in
// Level_001 with the ronin's duel, a guard on its patrol route in Level_006.
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Basic.UnityGameObject;
using Ui;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        // Level_006's guard route, south-west of the spawn and over 10 m from it, out of a guard's sight.
        public static readonly Vector3[] PATROL_POINTS = { new Vector3(-10f, 0f, -9f), new Vector3(-2f, 0f, -17f) };
        /// <summary>
        /// DuelCinematic places its trigger zone here, in world space.
        /// </summary>
        public static readonly Vector3 DUEL_ZONE_POSITION = new Vector3(9.5f, 0f, 7f);

        /// <summary>An enemy as its prefab: tag and layer Enemy, collider, agent, animator, katana, components and AI graph.</summary>
        internal static GameObject Enemy(SceneBuilder scene, string name, Vector3 position)
        {
            // The enemy gets the body shared with the other characters, with the tag "Enemy" and
            // the animator from EnemyAnimator, so its attack states already carry the parry
            // events.
            GameObject enemy = CharacterBody(scene, name, "Enemy", EnemyAnimator());
            enemy.transform.position = position;
            EnemyComponent component = enemy.AddComponent<EnemyComponent>();
            // The prefab's inspector values: level 1, 50 XP to the killer, and drops of 5 to 10
            // mon and 10 to 20 Ki.
            SceneBuilder.Set(component, "level", 1);
            SceneBuilder.Set(component, "xpGivenWhenKilled", 50);
            SceneBuilder.Set(component, "minMonDropAmount", 5);
            SceneBuilder.Set(component, "maxMonDropAmount", 10);
            SceneBuilder.Set(component, "minKiDropAmout", 10);
            SceneBuilder.Set(component, "maxKiDropAmout", 20);
            // With addPlayerAsHostile on, the enemy starts hostile to the player; DuelCinematic
            // later removes the player from the bystander's hostiles and adds him back for the
            // challenger.
            SceneBuilder.Set(component, "addPlayerAsHostile", true);
            SceneBuilder.Set(component, "useUiParryIcon", true);
            ((Transform)SceneBuilder.Get(component, "headPivot")).localPosition = new Vector3(0f, 1.7f, 0f);
            ((Transform)SceneBuilder.Get(component, "chestFrontPivot")).localPosition = new Vector3(0f, 1.3f, 0.3f);
            ((GameObject)SceneBuilder.Get(component, "onTargetIndicator")).SetActive(false);
            // The katana is the only entry this enemy's equipment list gets here.
            InventoryInitializer inventory = enemy.AddComponent<InventoryInitializer>();
            ((System.Collections.Generic.List<string>)SceneBuilder.Get(inventory, "equipmentItems")).Add("W_Katana");
            enemy.AddComponent<SmartObjects.SmartObjectsInteractor>();
            // The tap receiver points at this enemy's own EnemyComponent, so a tap on the body
            // reaches that component.
            SceneBuilder.Set(enemy.AddComponent<TapReceiver>(), "characterComponent", component);
            // No CharacterAudioController is added in this method, so CharacterBody must supply
            // it; otherwise GetComponent returns null here.
            CharacterSounds(enemy.GetComponent<CharacterAudioController>());

            // The enemy walks at 3 and slows to 2 in combat.
            CharacterBaseController controller = enemy.AddComponent<CharacterBaseController>();
            SceneBuilder.Set(controller, "normalMoveSpeed", 3f);
            SceneBuilder.Set(controller, "combatMoveSpeed", 2f);
            BehaviorTree tree = enemy.AddComponent<BehaviorTree>();
            // Find only searches objects built so far, so the player must be built before any
            // enemy; otherwise OnPlayerIdentification is sent with a null value.
            PlayerComponent player = scene.Find<PlayerComponent>();
            // One SendMessage instance is shared by the cinematic-detection branch and the attack
            // branch.
            SendMessage identify = new SendMessage { message = "OnPlayerIdentification", value = player == null ? null : player.gameObject };
            // The branches are added in this order: death, detection during a cinematic, idle
            // during a cinematic, idle in duel mode, seek and attack, stop on sight, lost target,
            // patrol.
            tree.Branches.Add(new Task[] { new IsDead(), new StopAI() });
            tree.Branches.Add(new Task[] { new CanDetectEnemyOnCinematic(), new IsTargetBeingSeen(), identify });
            tree.Branches.Add(new Task[] { new IsGameplayOnCinematic(), new IdleTask() });
            tree.Branches.Add(new Task[] { new IsDuelModeActive(), new IdleTask() });
            tree.Branches.Add(new Task[] { new IsTargetBeingSeen(), identify, new HasMeleeWeapon(), new FlankTarget(), new CanAttack(), new Attack() });
            tree.Branches.Add(new Task[] { new IsTargetBeingSeen(), new StopMove() });
            tree.Branches.Add(new Task[] { new IsAwareOfEnemy(), new LostTarget() });
            tree.Branches.Add(new Task[] { new Patrol() });
            return enemy;
        }

        /// <summary>An enemy's animator controller: the player's states, its attack also timing the parry windows and the hit.</summary>
        private static AnimatorControllerData EnemyAnimator()
        {
            // The enemy's controller starts as the player's states; AttackTimings then adds the
            // parry events to its attack states.
            AnimatorControllerData data = PlayerAnimator();
            AttackTimings(data);
            return data;
        }

        // The attack states' events: perfect parry window opens, then the parry chance ends with the blow's hit check.
        private static void AttackTimings(AnimatorControllerData data)
        {
            // Only the first layer's states are searched.
            foreach (AnimatorStateData state in data.layers[0].states)
            {
                // The ParryEnd check keeps the events from being added twice: LevelCombat runs
                // this on the player's controller and EnemyAnimator runs it on each enemy's.
                if ((state.name == "Attack" || state.name == "AttackQuickDraw") && !state.events.Exists(e => Equals(e.parameter, "ParryEnd")))
                {
                    // AddEvent returns the state, so the calls chain; the perfect parry window
                    // lasts the 0.2 between 0.35 and 0.55.
                    state.AddEvent(0.35f, "onAnimationEvent", "PerfectParryStart").AddEvent(0.55f, "onAnimationEvent", "ParryEnd");
                }
            }
        }

        /// <summary>Combat in a level: the player's flank spots and attack timings, and the foes the level holds.</summary>
        static partial void LevelCombat(SceneBuilder scene, UIManager ui, GameObject player)
        {
            // The cast throws if the player's animator does not hold an AnimatorControllerData.
            AttackTimings((AnimatorControllerData)player.GetComponent<Animator>().runtimeAnimatorController);
            FlankSpots(scene, player);
            // CombatHud and DebugEnemyButton look up the particles controller and the HUD, defeat
            // and debug windows with Find; if one is not built yet, Find returns null and the
            // SceneBuilder.Get or Set on it throws.
            TouchReceiver(scene, player);
            CombatHud(scene);
            DebugEnemyButton(scene);
            // The foes depend on the active scene's name matching a GameState.STATE name; every
            // other level gets no foes.
            string level = SceneManager.GetActiveScene().name;
            if (level == GameState.STATE.Level_001.ToString())
            {
                // Enemy_1 stands 12 ahead of the spawn along z and, like Enemy_2, turns to face
                // it; it becomes the bystander in the duel.
                GameObject bystander = Foe(Enemy(scene, "Enemy_1", SPAWN_POSITION + new Vector3(0f, 0f, 12f)));
                // Enemy_2, 5 to the side and 14 ahead, is the challenger; both foes are built
                // before the cinematic that refers to them.
                DuelCinematic(scene, player, bystander, Foe(Enemy(scene, "Enemy_2", SPAWN_POSITION + new Vector3(5f, 0f, 14f))));
            }
            else if (level == GameState.STATE.Level_006.ToString())
            {
                // The guard starts on the route's first point, (-10, 0, -9).
                GameObject guard = Enemy(scene, "Enemy_Guard", PATROL_POINTS[0]);
                // Ping_Pong with a 1 second wait at each of the two PATROL_POINTS.
                SceneBuilder.Set(guard.GetComponent<EnemyComponent>(), "patrolRoute", Route(scene, "PatrolRoute", PatrolRoute.IterationTypeEnum.Ping_Pong, 1f, PATROL_POINTS));
            }
        }

        /// <summary>A patrol route of points at the given positions, each waited at for waitTime, walked as iteration says.</summary>
        private static PatrolRoute Route(SceneBuilder scene, string name, PatrolRoute.IterationTypeEnum iteration, float waitTime, params Vector3[] positions)
        {
            // The route is a root of its own, so it stays inactive until the scene's Activate.
            PatrolRoute route = scene.Object(name, null, typeof(PatrolRoute)).GetComponent<PatrolRoute>();
            PatrolPoint[] points = new PatrolPoint[positions.Length];
            for (int i = 0; i < points.Length; i++)
            {
                // Each point is a child of the route; its world position is set after parenting.
                points[i] = scene.Object("Point" + i, route.transform, typeof(PatrolPoint)).GetComponent<PatrolPoint>();
                points[i].transform.position = positions[i];
                SceneBuilder.Set(points[i], "waitTime", waitTime);
            }
            // The array is assigned only once all points exist, in the order of positions.
            SceneBuilder.Set(route, "patrolPoints", points);
            SceneBuilder.Set(route, "iterationType", iteration);
            return route;
        }

        // A foe of the level stands facing the player's spawn.
        private static GameObject Foe(GameObject enemy)
        {
            // The y of the offset is dropped, so the foe only turns about the vertical axis; for
            // Enemy_1 the offset is (0, 0, -12), facing it back toward the spawn.
            Vector3 look = SPAWN_POSITION - enemy.transform.position;
            enemy.transform.rotation = Quaternion.LookRotation(new Vector3(look.x, 0f, look.z));
            return enemy;
        }

        /// <summary>The ronin's challenge, east of the foes and out of their sight: walking in, the challenger comes to striking
        /// distance and watches the player, the other ronin stands aside, the two lock on each other for a duel, and the challenger
        /// teaches it while the player's Ki is spared: blows until the player blocks (which staggers him and nicks the player's
        /// blade), one to parry, a dodge, a strike he parries; then the HUD's combat buttons come on and the AI fights it out.</summary>
        private static void DuelCinematic(SceneBuilder scene, GameObject player, GameObject bystander, GameObject challenger)
        {
            GameObject zone = Zone(scene, "DuelCinematic", DUEL_ZONE_POSITION, null, typeof(GameActionsComposer));
            // The composer runs its actions when something enters the zone's trigger.
            SceneBuilder.Set(zone.GetComponent<GameActionsComposer>(), "activateOnTriggerEnter", true);
            GameObject steps = scene.Object("Steps", zone.transform, typeof(GameAction), typeof(GroupGameAction));
            // An empty marker: StrikingDistance writes its computed spot here and ChallengerComes
            // walks there.
            Transform spot = scene.Object("DuelSpot", zone.transform).transform;
            PlayerComponent hero = player.GetComponent<PlayerComponent>();
            EnemyComponent foe = challenger.GetComponent<EnemyComponent>();

            // The foes' AI turns idle as the cinematic starts: the challenger moves once it has.
            SceneBuilder.Set(Step<TimerGameAction>(scene, steps, "Hush"), "time", 0.5f);
            CalculateTransformGameAction striking = Step<CalculateTransformGameAction>(scene, steps, "StrikingDistance");
            SceneBuilder.Set(striking, "targetTransform", spot);
            // The calculationMode enum type is not named here, so the name is parsed against the
            // runtime type of the field's current value; Enum.Parse throws on a name that type
            // lacks. The same is done for setType and inputs.
            SceneBuilder.Set(striking, "calculationMode", Enum.Parse(SceneBuilder.Get(striking, "calculationMode").GetType(), "PointBetweenTransforms"));
            SceneBuilder.Set(striking, "transformA", challenger.transform);
            SceneBuilder.Set(striking, "transformB", player.transform);
            // Along with the two transforms, the 1.5 maxDistance goes into the computed spot
            // between the challenger and the player.
            SceneBuilder.Set(striking, "maxDistance", 1.5f);
            AutomoveCharacterGameAction comes = Step<AutomoveCharacterGameAction>(scene, steps, "ChallengerComes");
            SceneBuilder.Set(comes, "characterToPerformMovement", challenger.GetComponent<AbstractCharacterController>());
            SceneBuilder.Set(comes, "transformDestination", spot);
            RotateToTransformGameAction face = Step<RotateToTransformGameAction>(scene, steps, "FaceChallenger");
            SceneBuilder.Set(face, "characterToPerformRotation", player.GetComponent<PlayerController>());
            SceneBuilder.Set(face, "transformToLook", challenger.transform);
            // This allows the tree's second branch to pass its CanDetectEnemyOnCinematic check
            // while the cinematic plays.
            CanDetectEnemyOnCinematicGameAction watches = Step<CanDetectEnemyOnCinematicGameAction>(scene, steps, "ChallengerWatches");
            SceneBuilder.Set(watches, "characterComponent", foe);
            SceneBuilder.Set(watches, "canDetectEnemyOnCinematic", true);
            // The bystander turns friendly and drops the player from its hostiles.
            BecomeInteractionNpcGameAction aside = Step<BecomeInteractionNpcGameAction>(scene, steps, "BystanderStandsAside");
            SceneBuilder.Set(aside, "characterThatWillBecomeFriendly", bystander.GetComponent<EnemyComponent>());
            SceneBuilder.Set(aside, "characterToRemoveFromHostiles", hero);
            BecomeEnemyGameAction challenge = Step<BecomeEnemyGameAction>(scene, steps, "Challenge");
            SceneBuilder.Set(challenge, "characterThatWillBecomeEnemy", foe);
            SceneBuilder.Set(challenge, "characterToAddAsHostile", hero);
            SetLockTargetGameAction locks = Step<SetLockTargetGameAction>(scene, steps, "ChallengerLocks");
            SceneBuilder.Set(locks, "character", foe);
            SceneBuilder.Set(locks, "target", hero);
            SceneBuilder.Set(Step<SetCombatTacticGameAction>(scene, steps, "DuelTactic"), "combatTactic", AIManager.TacticEnum.Duel);
            // The three flags hold the player's Ki at its current value while the lesson lasts.
            ChangeHealthableGameAction guard = Step<ChangeHealthableGameAction>(scene, steps, "LessonSparesKi");
            SceneBuilder.Set(guard, "targetHealthable", hero);
            SceneBuilder.Set(guard, "keepCurrentKiValue", true);
            SceneBuilder.Set(guard, "lockKiAtMinValue", true);
            SceneBuilder.Set(guard, "useCurrentAsKiLockMinValue", true);
            // Only the foe is set here; the action's other fields keep their starting values.
            SceneBuilder.Set(Step<UseParryIconGameAction>(scene, steps, "NoParryIcon"), "characterComponent", foe);
            // The challenger's agent has the Jump area handled by this action.
            AddAndRemoveAreaMaskGameAction noJump = Step<AddAndRemoveAreaMaskGameAction>(scene, steps, "ChallengerKeepsToTheGround");
            SceneBuilder.Set(noJump, "target", challenger.GetComponent<NavMeshAgent>());
            SceneBuilder.Set(noJump, "areaName", "Jump");

            // Block input is enabled just before the blow loop that waits for it.
            SceneBuilder.Set(Step<CanPlayerResponseBlockInputGameAction>(scene, steps, "MayBlock"), "canResponseBlockInputInCinematic", true);
            // Each pass strikes from the left, waits for the blow's end, then pauses 1 second;
            // BlockInput ends the loop.
            GameObject blows = DuelLesson(scene, steps, "BlowsTillBlocked", "BlockInput");
            AttackCharacterGameAction blow = Step<AttackCharacterGameAction>(scene, blows, "Blow");
            SceneBuilder.Set(blow, "characterComponent", foe);
            SceneBuilder.Set(blow, "attackDirection", MeleeWeapon.AttackDirection.Left);
            SceneBuilder.Set(blow, "waitEndOfAttack", true);
            SceneBuilder.Set(Step<TimerGameAction>(scene, blows, "Breath"), "time", 1f);
            SetAnimatorParameterGameAction reels = Step<SetAnimatorParameterGameAction>(scene, steps, "ChallengerStaggers");
            SceneBuilder.Set(reels, "targetAnimator", challenger.GetComponent<Animator>());
            // The trigger is given by its name, as the field is set with a string.
            SceneBuilder.Set(reels, "animHash", "GotHit");
            SceneBuilder.Set(reels, "setType", Enum.Parse(SceneBuilder.Get(reels, "setType").GetType(), "Trigger"));
            SceneBuilder.Set(Step<TimerGameAction>(scene, steps, "Guard"), "time", 1f);
            // Once the block has staggered the challenger and the 1 second guard has passed, the
            // player's weapon is damaged.
            SceneBuilder.Set(Step<BreakWeaponGameAction>(scene, steps, "BladeNicked"), "character", hero);

            // A single blow from the right, not a loop: the player gets one chance to parry.
            SceneBuilder.Set(Step<CanPlayerResponseParryInputGameAction>(scene, steps, "MayParry"), "canResponseParryInputInCinematic", true);
            AttackCharacterGameAction parried = Step<AttackCharacterGameAction>(scene, steps, "BlowToParry");
            SceneBuilder.Set(parried, "characterComponent", foe);
            SceneBuilder.Set(parried, "attackDirection", MeleeWeapon.AttackDirection.Right);
            SceneBuilder.Set(parried, "waitEndOfAttack", true);

            SceneBuilder.Set(Step<CanPlayerResponseDodgeInputGameAction>(scene, steps, "MayDodge"), "canPlayerResponseDodgeInput", true);
            // The dodge stage repeats a 1 second wait until DodgeInput arrives.
            SceneBuilder.Set(Step<TimerGameAction>(scene, DuelLesson(scene, steps, "WaitDodge", "DodgeInput"), "Wait"), "time", 1f);

            // Through the strike stage the challenger parries everything, and the player may not
            // dodge over a parry.
            ParryAllAttacksGameAction parries = Step<ParryAllAttacksGameAction>(scene, steps, "ChallengerParriesAll");
            SceneBuilder.Set(parries, "characterComponent", foe);
            SceneBuilder.Set(parries, "parryAllAttacks", true);
            SceneBuilder.Set(Step<CanDodgeOverParryGameAction>(scene, steps, "NoDodgeOverParry"), "enemyComponent", foe);
            SceneBuilder.Set(Step<CanPlayerResponseAllInputsGameAction>(scene, steps, "AllInputs"), "canPlayerRespondeAllInputsOnCinematic", true);
            // The strike stage waits in 1 second passes for SwipeAttackInput.
            SceneBuilder.Set(Step<TimerGameAction>(scene, DuelLesson(scene, steps, "WaitStrike", "SwipeAttackInput"), "Wait"), "time", 1f);
            // These two steps set no flag, so they run with their fields' starting values.
            SceneBuilder.Set(Step<ParryAllAttacksGameAction>(scene, steps, "ChallengerParriesNoMore"), "characterComponent", foe);
            Step<CanPlayerResponseAllInputsGameAction>(scene, steps, "NoMoreInputs");
            // Only keepCurrentKiValue is set; the two lock flags keep their starting values.
            ChangeHealthableGameAction over = Step<ChangeHealthableGameAction>(scene, steps, "LessonOver");
            SceneBuilder.Set(over, "targetHealthable", hero);
            SceneBuilder.Set(over, "keepCurrentKiValue", true);
            CanShowHUDCombatButtonsGameAction hud = Step<CanShowHUDCombatButtonsGameAction>(scene, steps, "CombatHud");
            // All four HUD combat options are turned on once the lesson ends.
            foreach (string button in new[] { "canShowChangeWeaponButton", "canShowExitCombatButton", "canShowReadyItems", "canShowReadyKipower" })
            {
                SceneBuilder.Set(hud, button, true);
            }
        }

        // A stage of the duel's lesson: a group whose steps repeat until the player gives the input.
        private static GameObject DuelLesson(SceneBuilder scene, GameObject steps, string name, string input)
        {
            // The group is itself a Step under steps; the caller then adds the steps to repeat
            // under the returned object.
            GameObject lesson = Step<GroupGameAction>(scene, steps, name).gameObject;
            SceneBuilder.Set(lesson.GetComponent<GroupGameAction>(), "isLoopGroup", true);
            SceneBuilder.Set(lesson.GetComponent<GroupGameAction>(), "useConditionals", false);
            // The listener sits on the group's own object, so the returned listener.gameObject is
            // the lesson object itself.
            InputListenerForceStopGameAction listener = lesson.AddComponent<InputListenerForceStopGameAction>();
            return SceneBuilder.Set(listener, "inputs", Enum.Parse(SceneBuilder.Get(listener, "inputs").GetType(), input)).gameObject;
        }

        /// <summary>Combat's signs: the attack warning above a foe, and the HUD's strike counter digits and texts, the defeat's countdown.</summary>
        private static void CombatHud(SceneBuilder scene)
        {
            ParticlesController particles = scene.Find<ParticlesController>();
            // The list's entries are read by reflection, field by field.
            foreach (object data in (System.Collections.IEnumerable)SceneBuilder.Get(particles, "particleDataList"))
            {
                if ((ParticlesController.ParticleType)SceneBuilder.Get(data, "particleType") == ParticlesController.ParticleType.ATTACK_WARNING)
                {
                    GameObject warning = (GameObject)SceneBuilder.Get(data, "particlePrebab");
                    // The check keeps one SwitchParrySignalVisual on the prefab, even if several
                    // entries share it or this runs again.
                    if (warning.GetComponent<SwitchParrySignalVisual>() == null)
                    {
                        warning.AddComponent<SwitchParrySignalVisual>();
                    }
                }
            }
            UIHudWindow hud = scene.Find<UIHudWindow>();
            // Ten names, one per digit, indexed 0 to 9.
            SceneBuilder.Set(hud, "numberSpriteName", new[] { "number_0", "number_1", "number_2", "number_3", "number_4", "number_5", "number_6", "number_7", "number_8", "number_9" });
            // The two arrays line up by index: 3 goes with "Good!", 5 with "Great!", 10 with
            // "Masterful!".
            SceneBuilder.Set(hud, "strikeCounterTextNumbers", new[] { 3, 5, 10 });
            SceneBuilder.Set(hud, "strikeCounterTexts", new[] { "Good!", "Great!", "Masterful!" });
            // The defeat window counts from 10.
            SceneBuilder.Set(scene.Find<UIDefeatedWindow>(), "counterTarget", 10);
        }

        /// <summary>The debug window's enemy button: a samurai's prefab that the next tap on the ground spawns there.</summary>
        private static void DebugEnemyButton(SceneBuilder scene)
        {
            UIDebugWindow debug = scene.Find<UIDebugWindow>();
            // The button is a child of the debug window and calls its OnEnemyButtonClick.
            UIButton button = SceneBuilder.Button(scene.Object("Samurai", debug.transform), debug, "OnEnemyButtonClick");
            // The delegate's first parameter is set to the button, so the handler receives the
            // button that was clicked.
            button.onClick[0].parameters[0].obj = button;
            // The one-element button and prefab arrays line up by index.
            SceneBuilder.Set(debug, "enemyButtons", new[] { button });
            // This samurai is built after the player, so its tree's SendMessage points at the
            // player; at this point it stands at the origin.
            SceneBuilder.Set(debug, "enemyPrefabs", new[] { Prefab(null, Enemy(scene, "Samurai", Vector3.zero)) });
        }

        /// <summary>The player's touch receiver (a hold on the player blocks): a trigger on the clickable layer, tagged Player.</summary>
        private static void TouchReceiver(SceneBuilder scene, GameObject player)
        {
            // Touches are caught by a collider on this layer.
            int clickable = LayerMask.NameToLayer("ClickableInvisible");
            // A touch receiver is added only when no collider on the player, active or not, is on
            // the clickable layer yet, so running this again adds no second one.
            if (System.Array.Find(player.GetComponentsInChildren<Collider>(true), c => c.gameObject.layer == clickable) == null)
            {
                GameObject touch = scene.Object("TouchReceiver", player.transform, typeof(CapsuleCollider));
                touch.tag = "Player";
                touch.layer = clickable;
                CapsuleCollider capsule = touch.GetComponent<CapsuleCollider>();
                capsule.isTrigger = true;
                // Radius 0.6, height 2, centre 1 up: the capsule runs from the player's feet to 2
                // above them.
                capsule.radius = 0.6f;
                capsule.height = 2f;
                capsule.center = new Vector3(0f, 1f, 0f);
            }
        }

        /// <summary>The player's flank spots manager: spots in a ring around the player that the enemies take to surround him.</summary>
        private static void FlankSpots(SceneBuilder scene, GameObject player)
        {
            // The manager is a child of the player, so the ring moves with him.
            GameObject manager = scene.Object("FlankSpotsManager", player.transform, typeof(FlankSpotsManager));
            System.Collections.Generic.List<FlankSpot> spots = new System.Collections.Generic.List<FlankSpot>();
            for (int i = 0; i < 8; i++)
            {
                GameObject spot = scene.Object("FlankSpot" + i, manager.transform, typeof(FlankSpot));
                // Eight spots 45° apart, 2 out in local space: spot 0 is at (0, 0, 2), spot 2 at
                // (2, 0, 0), spot 4 at (0, 0, -2).
                spot.transform.localPosition = Quaternion.Euler(0f, i * 45f, 0f) * Vector3.forward * 2f;
                spots.Add(spot.GetComponent<FlankSpot>());
            }
            // The spots are passed as a List in ring order.
            SceneBuilder.Set(manager.GetComponent<FlankSpotsManager>(), "flankSpotsList", spots);
            SceneBuilder.Set(player.GetComponent<PlayerComponent>(), "flankSpotsManager", manager.GetComponent<FlankSpotsManager>());
        }
    }
}
