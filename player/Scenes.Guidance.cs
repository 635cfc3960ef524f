// The guidance part of a level: tutorial window with its tutorials and gesture hints, notification buttons, music and sound
// sources, the debug window's FPS counters; in Level_001 a side tutorial trigger and the lock, strike and defence gesture tutorial on
// a sentry, whose zone is a tutorial point opening a tutorial dialog and board.
using System;
using System.Collections.Generic;
using System.Reflection;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Ground point of Level_001's combat tutorial trigger zone, set up in LevelGuidance.
        /// </summary>
        public static readonly Vector3 TUTORIAL_TRIGGER_POSITION = new Vector3(4f, 0f, -1f);
        /// <summary>
        /// Centre of the gesture tutorial zone; the sentry is placed relative to it, at offset (-6,
        /// 0, -8), which gives (-7, 0, -13).
        /// </summary>
        public static readonly Vector3 GESTURE_TUTORIAL_POSITION = new Vector3(-1f, 0f, -5f);

        /// <summary>
        /// Runs in every scene: tutorial window, tutorials, notification buttons, audio and debug
        /// counters are wired first, then Level_001 alone gets its trigger, sentry, gesture
        /// tutorial and west wall chain.
        /// </summary>
        static partial void LevelGuidance(SceneBuilder scene, UIManager ui, GameObject player)
        {
            // The window's tutorial content objects are built here; TutorialManager's data is
            // filled on the next line.
            GuideTutorialWindow(scene, ui);
            GuideTutorials(scene.Find<TutorialManager>());
            GuideNotifyButtons(scene, scene.Find<UINotifyWindow>());
            GuideAudio(scene, player);
            GuideDebugCounters(scene);
            // Compared by name with the enum's string, so the active scene must be named exactly
            // like GameState.STATE.Level_001.
            if (SceneManager.GetActiveScene().name == GameState.STATE.Level_001.ToString())
            {
                // Entering this zone starts the Combat tutorial, one of the two tutorials defined
                // in GuideTutorials.
                GameObject trigger = GuideZone(scene, "TutorialTrigger_Combat", TUTORIAL_TRIGGER_POSITION, typeof(TutorialTriggerComponent));
                SceneBuilder.Set(trigger.GetComponent<TutorialTriggerComponent>(), "tutorialId", TutorialManager.TutorialID.Combat);
                GameObject sentry = Enemy(scene, "Enemy_Sentry", GESTURE_TUTORIAL_POSITION + new Vector3(-6f, 0f, -8f));
                // LookRotation(Vector3.back) turns the sentry to face the -z direction.
                sentry.transform.rotation = Quaternion.LookRotation(Vector3.back);
                GuideGestureTutorial(scene, sentry.GetComponent<EnemyComponent>(), player.transform);
                // WestWallEvents looks up the WaitLockEnemyGameAction to find the lesson's
                // composer, so it must run after GuideGestureTutorial has created that action.
                WestWallEvents(scene);
            }
        }

        /// <summary>The tutorial window: side tutorial with its content and Next/Previous, help pages with their content prefab, gesture panel.</summary>
        private static void GuideTutorialWindow(SceneBuilder scene, UIManager ui)
        {
            UITutorialWindow window = scene.Window<UITutorialWindow>(ui, UIEnumIdentifier.UITutorialWindow);
            // With a null parent, GuideUnder returns the field's transform where it already is, so
            // the side container keeps its place in the window.
            Transform side = GuideUnder(window, "sideTutorialContainer", null);
            // The side content is built as a child of the side container, and the window's field
            // is pointed at it.
            SceneBuilder.Set(window, "sideTutorialContentContainer", GuideContent(scene, side, "sideTutorialContentContainer"));
            GuideUnder(window, "sideTutorialCurrentPage", side);
            GuideUnder(window, "sideTutorialNextButton", side);
            GuideUnder(window, "sideTutorialPreviousButton", side);
            // The left and right anchors sit symmetrically at -427 and +427 on x inside the side
            // container; the bottom anchor sits 265 below its centre.
            GuideUnder(window, "sideTutorialLeftPosition", side).localPosition = new Vector3(-427f, 0f, 0f);
            GuideUnder(window, "sideTutorialRightPosition", side).localPosition = new Vector3(427f, 0f, 0f);
            GuideUnder(window, "sideTutorialBottomPosition", side).localPosition = new Vector3(0f, -265f, 0f);
            SceneBuilder.Set(window, "sideTutorialBackgroundTextureFileName", "SideTutorialBackground");
            SceneBuilder.Button(window, "sideTutorialNextButton", "SideTutorialButtonNextOnClick");
            SceneBuilder.Button(window, "sideTutorialPreviousButton", "SideTutorialButtonPreviousOnClick");

            // The help page controls are moved under the page container, and that container is
            // moved under the help container.
            Transform help = GuideUnder(window, "helpTutorialContainer", null);
            Transform page = GuideUnder(window, "helpTutorialPageContainer", help);
            foreach (string field in new[] { "helpTutorialPageSubtitleLabel", "helpTutorialPageGrig", "helpTutorialPageNextButton", "helpTutorialPagePreviousButton", "helpTutorialPageCurrentPageLabel" })
            {
                GuideUnder(window, field, page);
            }
            // The content is built under the window, passed through Prefab, and the window's field
            // takes the UITutorialContent of the object Prefab returns, as the template for help
            // pages.
            SceneBuilder.Set(window, "helpTutorialPageContentPrefab", Prefab(null, GuideContent(scene, window.transform, "TutorialPageContent").gameObject).GetComponent<UITutorialContent>());
            SceneBuilder.Button(window, "helpTutorialPageNextButton", "HelpTutorialButtonNextOnClick");
            SceneBuilder.Button(window, "helpTutorialPagePreviousButton", "HelpTutorialButtonPreviousOnClick");
            // The close button is a new child of the help container and calls the window's close
            // handler.
            SceneBuilder.Button(scene.Object("ButtonClose", help), window, "HelpTutorialButtonCloseOnClick");
            // Both containers are hidden once built; the window shows them itself later.
            SceneBuilder.Hide(window, "sideTutorialContainer", "helpTutorialContainer");
        }

        // A tutorial content: title, subtitle, picture and text, with the picture's and text's places in the bottom layout.
        private static UITutorialContent GuideContent(SceneBuilder scene, Transform parent, string name)
        {
            UITutorialContent content = scene.Object(name, parent, typeof(UITutorialContent)).GetComponent<UITutorialContent>();
            // Bottom layout: the picture's anchor sits at x = -400 and the text's anchor at x =
            // 150, with the text area sized 800 by 150.
            GuideUnder(content, "tutorialTextureBottomPosition", null).localPosition = new Vector3(-400f, 0f, 0f);
            GuideUnder(content, "tutorialTextLabelBottomPosition", null).localPosition = new Vector3(150f, 0f, 0f);
            SceneBuilder.Set(content, "tutorialTextLabelSizeBottomPosition", new Vector2(800f, 150f));
            return content;
        }

        /// <summary>The level's tutorials, their steps, and one hint prefab per gesture.</summary>
        private static void GuideTutorials(TutorialManager manager)
        {
            // Each object[] alternates field names and values for one tutorial record: Movement
            // has two steps, Combat three, and Combat's id matches the trigger set in
            // LevelGuidance.
            SceneBuilder.Set(manager, "tutorials", Records(manager, "tutorials", new[]
            {
                new object[] { "id", TutorialManager.TutorialID.Movement, "title", "Movement", "subtitle", "Walk and run", "steps", new[]
                {
                    GuideStep("Tutorial_Tap", "Tap the ground to walk there.", "Tap the ground: you walk there.", TutorialManager.SideTutorialPosition.Left),
                    GuideStep("Tutorial_Hold", "Hold your finger down to run where it points.", "Hold: you run towards your finger.", TutorialManager.SideTutorialPosition.Left)
                } },
                new object[] { "id", TutorialManager.TutorialID.Combat, "title", "Combat", "subtitle", "Lock and strike", "steps", new[]
                {
                    GuideStep("Tutorial_Lock", "Tap an enemy to lock on to him and draw your sword.", "Tap an enemy: you lock on to him.", TutorialManager.SideTutorialPosition.Right),
                    GuideStep("Tutorial_Swipe", "Swipe across the screen to strike in that direction.", "Swipe: you strike.", TutorialManager.SideTutorialPosition.Right),
                    GuideStep("Tutorial_Defence", "Tap an attacking enemy to parry, touch yourself to block, double tap to dodge.", "Tap the attacker: parry.", TutorialManager.SideTutorialPosition.Bottom)
                } }
            }));
            // One record per gesture, five in all, each pairing a gesture id with a hint prefab
            // built by GuideGesture.
            SceneBuilder.Set(manager, "gestures", Records(manager, "gestures", new[]
            {
                new object[] { "id", TutorialManager.GesturesEnum.Swipe, "prefab", GuideGesture(typeof(SwipeGestureComponent), "handMovementDuration", 1f) },
                new object[] { "id", TutorialManager.GesturesEnum.Parry, "prefab", GuideGesture(typeof(ParryGestureComponent), "parrySucessSpriteName", "ParryIconSuccess",
                    "handEndSize", new Vector2(80f, 80f), "handMovementSpeed", 1500f, "handAnimationDuration", 0.3f) },
                new object[] { "id", TutorialManager.GesturesEnum.Block, "prefab", GuideGesture(typeof(BlockGestureComponent), "handEndSize", new Vector2(80f, 80f),
                    "handAnimationDuration", 0.3f, "touchMarkEndSize", new Vector2(160f, 160f), "touchMarkAnimationDuration", 0.5f) },
                new object[] { "id", TutorialManager.GesturesEnum.Lock, "prefab", GuideGesture(typeof(LockGestureComponent), "handEndSize", new Vector2(80f, 80f),
                    "handMovementSpeed", 1500f, "handAnimationDuration", 0.3f) },
                new object[] { "id", TutorialManager.GesturesEnum.Dodge, "prefab", GuideGesture(typeof(DodgeGestureComponent), "handEndSize", new Vector2(80f, 80f),
                    "handMovementDuration", 0.5f, "handAnimationDuration", 0.2f, "secondHandAnimationDuration", 0.2f, "touchMarkEndSize", new Vector2(160f, 160f),
                    "touchMarkAnimationDuration", 0.2f, "secondTouchMarkAnimationDuration", 0.2f, "fadeOutTouchMarkDuration", 0.2f) }
            }));
        }

        /// <summary>
        /// Every field of the step is set by reflection; the last Set returns the step itself,
        /// which is why its result can be returned directly.
        /// </summary>
        private static TutorialManager.TutorialStep GuideStep(string sprite, string text, string helpText, TutorialManager.SideTutorialPosition position)
        {
            TutorialManager.TutorialStep step = new TutorialManager.TutorialStep();
            SceneBuilder.Set(step, "spriteFileName", sprite);
            SceneBuilder.Set(step, "text", text);
            SceneBuilder.Set(step, "helpTutorialText", helpText);
            return SceneBuilder.Set(step, "position", position);
        }

        // A gesture hint prefab: a transparent widget holding the gesture's hand and marks, with its inspector values.
        private static TutorialGesture GuideGesture(Type type, params object[] values)
        {
            // The prefab is named after the gesture type and carries a UIWidget together with the
            // gesture component.
            GameObject prefab = Prefab(type.Name, null, typeof(UIWidget), type);
            // Alpha 0 makes the hint start invisible.
            prefab.GetComponent<UIWidget>().alpha = 0f;
            TutorialGesture gesture = (TutorialGesture)prefab.GetComponent(type);
            // values must alternate a field name and its value; an odd count makes values[i + 1]
            // run past the end of the array and throw.
            for (int i = 0; i < values.Length; i += 2)
            {
                SceneBuilder.Set(gesture, (string)values[i], values[i + 1]);
            }
            // Only the block hint gets a touch mark texture: a one-element array holding a new
            // UITexture child named "touchMark".
            if (gesture is BlockGestureComponent)
            {
                SceneBuilder.Set(gesture, "touchMarkTexture", new[] { GuideWidget<UITexture>(prefab.transform, "touchMark") });
            }
            // The two hand end positions are looked up as non-public instance fields of the given
            // type; when a type has no such field, info is null and the field is skipped.
            foreach (string field in new[] { "handEndPosition", "handMoveOutEndPosition" })
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                if (info != null)
                {
                    ((Transform)info.GetValue(gesture)).localPosition = new Vector3(300f, -200f, 0f);
                }
            }
            return gesture;
        }

        private static T GuideWidget<T>(Transform parent, string name) where T : Component
        {
            // SetParent with false keeps the new object's local zero position, so it sits at the
            // parent's origin.
            GameObject widget = new GameObject(name);
            widget.transform.SetParent(parent, false);
            return widget.AddComponent<T>();
        }

        /// <summary>The notification window's OK button of the centre notification and Yes/No of the rate prompt.</summary>
        private static void GuideNotifyButtons(SceneBuilder scene, UINotifyWindow notify)
        {
            // The OK button becomes a child of the centre notification container and calls the
            // window's OK handler.
            SceneBuilder.Button(scene.Object("ButtonOK", GuideUnder(notify, "centerNotificationContainer", null)), notify, "OnCenterScrollOKButtonClicked");
            Transform rate = GuideUnder(notify, "rateContainer", null);
            SceneBuilder.Button(scene.Object("ButtonYes", rate), notify, "OnRateYesButtonClick");
            SceneBuilder.Button(scene.Object("ButtonNo", rate), notify, "OnRateNoButtonClick");
        }

        /// <summary>Looping music sources, the SFX pool, footstep clips of the ground with the steps of the run, the player's sounds.</summary>
        private static void GuideAudio(SceneBuilder scene, GameObject player)
        {
            MusicController music = scene.Find<MusicController>();
            // Both theme sources are set to loop and not to play on awake, so they stay silent
            // until the music controller plays them.
            foreach (string field in new[] { "themeAudioSource1", "themeAudioSource2" })
            {
                AudioSource source = (AudioSource)SceneBuilder.Get(music, field);
                source.loop = true;
                source.playOnAwake = false;
            }
            IndependentSFXPlayers pool = scene.Object("IndependentSFXPlayers", null, typeof(IndependentSFXPlayers)).GetComponent<IndependentSFXPlayers>();
            // A fixed pool of four SFX sources, named SFXPlayer0 to SFXPlayer3, all children of
            // the pool object.
            AudioSource[] players = new AudioSource[4];
            for (int i = 0; i < players.Length; i++)
            {
                players[i] = scene.Object("SFXPlayer" + i, pool.transform, typeof(AudioSource)).GetComponent<AudioSource>();
                players[i].playOnAwake = false;
            }
            SceneBuilder.Set(pool, "sfxPlayers", players);

            GroundMaterialManager ground = scene.Find<GroundMaterialManager>();
            // A single ground material record whose footstep clips are Footstep_Dirt_1 to
            // Footstep_Dirt_3, passed as an array.
            SceneBuilder.Set(ground, "groundMaterialData", Records(ground, "groundMaterialData", new[] { new object[] { "footstepClips", GuideClips("Audio/Footsteps/Footstep_Dirt", 3).ToArray() } }));
            // Only layer 0 is searched, and the cast requires the runtime controller to be an
            // AnimatorControllerData.
            foreach (AnimatorStateData state in ((AnimatorControllerData)player.GetComponent<Animator>().runtimeAnimatorController).layers[0].states)
            {
                if (state.name == "Run" || state.name == "CombatRun")
                {
                    // AddEvent returns the state, so each Run or CombatRun state gets two footstep
                    // events, at 0.1 and at 0.5.
                    state.AddEvent(0.1f, "OnAnimationFootstep").AddEvent(0.5f, "OnAnimationFootstep");
                }
            }
            // CharacterSounds is internal, so other parts can give any character the same clip
            // set.
            CharacterSounds(player.GetComponent<CharacterAudioController>());
        }

        /// <summary>A character's sound clips: attacks, hits, defence, parry, death, jumps and swim steps.</summary>
        internal static void CharacterSounds(CharacterAudioController audio)
        {
            foreach (string field in new[] { "attackClips", "receivedHitClips", "defenseClips", "parryClips", "deathClips", "swimStepClips" })
            {
                // The field name minus "Clips" gives the path, e.g. "attackClips" loads
                // Audio/Characters/attack_1 and attack_2.
                SceneBuilder.Set(audio, field, GuideClips("Audio/Characters/" + field.Replace("Clips", ""), 2));
            }
            SceneBuilder.Set(audio, "jumpHigh", Resources.Load<AudioClip>("Audio/Characters/jumpHigh"));
            SceneBuilder.Set(audio, "jumpLow", Resources.Load<AudioClip>("Audio/Characters/jumpLow"));
        }

        /// <summary>
        /// Suffixes count from 1 to count; Resources.Load returns null for a missing path, so the
        /// list always holds count entries, some of which may be null.
        /// </summary>
        private static List<AudioClip> GuideClips(string path, int count)
        {
            List<AudioClip> clips = new List<AudioClip>();
            for (int i = 1; i <= count; i++)
            {
                clips.Add(Resources.Load<AudioClip>(path + "_" + i));
            }
            return clips;
        }

        /// <summary>The debug window's FPS and world buttons; the HUD's FPS label (hidden) and the on-screen FPS text.</summary>
        private static void GuideDebugCounters(SceneBuilder scene)
        {
            UIDebugWindow debug = scene.Find<UIDebugWindow>();
            // The counter's object is destroyed at once and the field is cleared, so the window is
            // not left holding a destroyed object.
            UnityEngine.Object.DestroyImmediate(((Component)SceneBuilder.Get(debug, "advancedFPSCounter")).gameObject);
            SceneBuilder.Set(debug, "advancedFPSCounter", null);
            ((UILabel)SceneBuilder.Get(debug, "fpsButtonLabel")).text = "Show";
            // Each button is a child of the debug window named after the method it calls on that
            // window.
            foreach (string method in new[] { "ShowFps", "OnWorldMapClick", "OnUnlockWorldMapClick", "switchPlayerPosition" })
            {
                SceneBuilder.Button(scene.Object(method, debug.transform), debug, method);
            }
            // The HUD's fps object gets a label and a UIHudFps, then is made inactive, so it stays
            // hidden until something turns it on.
            GameObject fps = (GameObject)SceneBuilder.Get(scene.Find<UIHudWindow>(), "fps");
            fps.AddComponent<UILabel>();
            fps.AddComponent<UIHudFps>();
            fps.SetActive(false);
            // A separate on-screen FPS object, drawn with a GUIText.
            scene.Object("HUDFPS", null, typeof(GUIText), typeof(HUDFPS_Bushido));
        }

        /// <summary>The gesture tutorial on a sentry looking away: walking in shows the lock hint until he is tapped, then the swipe hint until a swipe,
        /// then the defence: the parry hint once, the block hint until the player touches himself, the dodge hint until a double tap.
        /// The zone is also the defence lesson's tutorial point.</summary>
        private static void GuideGestureTutorial(SceneBuilder scene, EnemyComponent foe, Transform player)
        {
            // The zone's composer starts when something enters its trigger, and runs the group
            // below it in order.
            GameObject zone = GuideZone(scene, "GestureTutorial", GESTURE_TUTORIAL_POSITION, typeof(GameActionsComposer));
            SceneBuilder.Set(zone.GetComponent<GameActionsComposer>(), "activateOnTriggerEnter", true);
            Transform steps = scene.Object("LockAndStrike", zone.transform, typeof(GameAction), typeof(GroupGameAction)).transform;
            GuideAction<ShowGestureGameAction>(scene, steps, "ShowLockGesture", "gestureType", TutorialManager.GesturesEnum.Lock, "targetTransform", foe.transform);
            GuideAction<WaitLockEnemyGameAction>(scene, steps, "WaitLockEnemy", "characterComponent", foe);
            GuideAction<CloseGestureGameAction>(scene, steps, "CloseLockGesture");
            GuideAction<ShowGestureGameAction>(scene, steps, "ShowSwipeGesture", "gestureType", TutorialManager.GesturesEnum.Swipe, "targetTransform", foe.transform);
            // PlayerInput is a non-public enum nested in InputListenerGameAction, reached by
            // reflection so its values can be parsed by name.
            Type input = typeof(InputListenerGameAction).GetNestedType("PlayerInput", BindingFlags.NonPublic);
            GuideAction<InputListenerGameAction>(scene, steps, "WaitSwipeAttack", "inputs", Enum.Parse(input, "SwipeAttackInput"));
            GuideAction<CloseGestureGameAction>(scene, steps, "CloseSwipeGesture");
            // Lets the player use all inputs while the composer runs, so the defence gestures
            // below can actually be performed.
            GuideAction<CanPlayerResponseAllInputsGameAction>(scene, steps, "DefenceOn", "canPlayerRespondeAllInputsOnCinematic", true);
            // The parry hint waits until its own animation has finished instead of waiting for an
            // input, so it is only shown once.
            GuideAction<ShowGestureGameAction>(scene, steps, "ShowParryGesture", "gestureType", TutorialManager.GesturesEnum.Parry, "targetTransform", foe.transform,
                "waitGestureFinish", true);
            // The block and dodge hints point at the player, because those gestures are made on
            // himself.
            GuideAction<ShowGestureGameAction>(scene, steps, "ShowBlockGesture", "gestureType", TutorialManager.GesturesEnum.Block, "targetTransform", player);
            GuideAction<InputListenerGameAction>(scene, steps, "WaitBlock", "inputs", Enum.Parse(input, "BlockInput"));
            GuideAction<ShowGestureGameAction>(scene, steps, "ShowDodgeGesture", "gestureType", TutorialManager.GesturesEnum.Dodge, "targetTransform", player);
            GuideAction<InputListenerGameAction>(scene, steps, "WaitDodge", "inputs", Enum.Parse(input, "DodgeInput"));
            GuideAction<CloseGestureGameAction>(scene, steps, "CloseDefenceGesture");
            // The same action is added without setting the flag, so it carries the component's
            // default value and ends the open input window set by DefenceOn.
            GuideAction<CanPlayerResponseAllInputsGameAction>(scene, steps, "DefenceOff");
            GuideDefenceLesson(scene, zone);
        }

        /// <summary>The defence lesson's tutorial point on the zone, started as the player walks in: it opens the HUD's tutorial dialog with
        /// the lesson's line and gives the tutorial board its content; the board shows once the dialog has faded in, and a tap hides it.</summary>
        private static void GuideDefenceLesson(SceneBuilder scene, GameObject zone)
        {
            UIHudWindow hud = scene.Find<UIHudWindow>();
            TutorialDialogComponent dialog = scene.Object("TutorialDialog", hud.transform, typeof(UIWidget), typeof(TweenAlpha), typeof(TutorialDialogComponent)).GetComponent<TutorialDialogComponent>();
            // Dialog starts transparent; the tween fades it from 0 to 1 over 0.5 s and is disabled
            // so it does not play on its own.
            dialog.GetComponent<UIWidget>().alpha = 0f;
            TweenAlpha fade = dialog.GetComponent<TweenAlpha>();
            fade.from = 0f;
            fade.to = 1f;
            fade.duration = 0.5f;
            fade.enabled = false;

            // The board waits hidden, its title and text found by name at its start; the dialog's fade-in shows it once, as the
            // tween's NGUI delegate with its parameter would.
            GameObject boardObject = scene.Object("TutorialBoard", hud.transform, typeof(UISprite), typeof(TutorialBoardController));
            TutorialBoardController board = boardObject.GetComponent<TutorialBoardController>();
            // A tap on the board calls its "clicked" method.
            SceneBuilder.Button(boardObject, board, "clicked");
            // The board's sprite and its two labels start disabled, so the board is invisible
            // until setShow is called.
            boardObject.GetComponent<UISprite>().enabled = false;
            foreach (string label in new[] { "Title", "Text" })
            {
                scene.Object(label, boardObject.transform, typeof(UILabel)).GetComponent<UILabel>().enabled = false;
            }
            // The delegate is added as one-shot, so the board is shown only the first time the
            // fade-in finishes.
            EventDelegate.Add(fade.onFinished, () => board.setShow(true), true);

            // The point's start events, with the empty last element its inspector keeps.
            TutorialPointComponent point = zone.AddComponent<TutorialPointComponent>();
            // The dialog opens with the lesson's line, and the board receives its title and text,
            // in that order.
            point.startEvents = new List<ElementDataOnlyPublic>
            {
                GuideEvent(dialog, "open", "Lock on, strike, then defend yourself."),
                GuideEvent(board, "setContent", "Defence", "Tap an attacking enemy to parry, touch yourself to block, double tap to dodge."),
                new ElementDataOnlyPublic()
            };
            // The point's onEventStarted is called when a collider tagged Player enters the zone.
            zone.AddComponent<TriggerEventComponent>().AddTriggerEvent(point, "onEventStarted", new[] { Tags.Player.ToString() }, false, true, TriggerEventComponent.triggerType.Enter);
        }

        // A tutorial point's method event: target's public method with its string arguments, as the point's inspector holds it.
        private static ElementDataOnlyPublic GuideEvent(MonoBehaviour target, string method, params string[] arguments)
        {
            // The target, its class name and the method name are filled in before CheckBehaviours
            // runs and the method is looked up by name.
            ElementDataOnlyPublic data = new ElementDataOnlyPublic { targetObject = target, className = target.GetType().Name, methodName = method };
            data.CheckBehaviours();
            List<ParametersData> parameters = data.getMethodByName(method).parameters;
            // Arguments fill the method's parameters in order; passing more arguments than the
            // method has parameters throws.
            for (int i = 0; i < arguments.Length; i++)
            {
                parameters[i].stringParameter = arguments[i];
            }
            return data;
        }

        private static void GuideAction<T>(SceneBuilder scene, Transform group, string name, params object[] values) where T : MonoBehaviour
        {
            T action = scene.Object(name, group, typeof(T)).GetComponent<T>();
            // values alternate field names and values, so their count must be even; each action
            // becomes a new child of the group.
            for (int i = 0; i < values.Length; i += 2)
            {
                SceneBuilder.Set(action, (string)values[i], values[i + 1]);
            }
        }

        // A trigger volume on the ground that taps see through.
        private static GameObject GuideZone(SceneBuilder scene, string name, Vector3 position, Type component)
        {
            // Half the size of the events part's zones (1.5 by 2 by 1.5), on the Ignore Raycast
            // layer, and with no parent.
            GameObject zone = Trigger(scene, name, position, new Vector3(1.5f, 2f, 1.5f), "Ignore Raycast");
            zone.AddComponent(component);
            return zone;
        }

        // The transform of owner's GameObject or component field, moved under parent when one is given.
        private static Transform GuideUnder(MonoBehaviour owner, string field, Transform parent)
        {
            object value = SceneBuilder.Get(owner, field);
            // The field must hold a GameObject or a Component; a null value or any other type
            // fails here.
            Transform transform = value is GameObject ? ((GameObject)value).transform : ((Component)value).transform;
            if (parent != null)
            {
                // SetParent with false keeps the local values, so positions set afterwards are
                // relative to the new parent.
                transform.SetParent(parent, false);
            }
            return transform;
        }
    }
}
