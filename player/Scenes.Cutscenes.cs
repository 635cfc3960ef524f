// The cutscene scenes: the opening's storyboard and dialogue, the "Cutscene" scene, and the cutscene window with its frames.
using System;
using System.Reflection;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        // Each cutscene of the window's inspector: id, nightmare (parallax) layout, then per frame its image and texts.
        private static readonly (CutsceneManager.CutsceneEnum id, bool nightmare, (string image, string[] texts)[] frames)[] CUTSCENES =
        {
            (CutsceneManager.CutsceneEnum.Intro, false, new[]
            {
                ("Intro_1", new[] { "Intro, frame 1, text 1.", "Intro, frame 1, text 2." }),
                ("Intro_2", new[] { "Intro, frame 2, text 1." })
            }),
            (CutsceneManager.CutsceneEnum.Asano, false, new[] { ("Asano_1", new[] { "Asano, frame 1, text 1." }) }),
            (CutsceneManager.CutsceneEnum.Nightmare0, true, new[] { ("Nightmare0_1", new[] { "Nightmare 0, frame 1, text 1." }) }),
            (CutsceneManager.CutsceneEnum.Nightmare1, true, new[] { ("Nightmare1_1", new[] { "Nightmare 1, frame 1, text 1." }) })
        };
        // The opening storyboard: the time each board shows, the last one starting the fade; then the dialogue.
        private static readonly float[] OPENING_BOARD_TIMES = { 0f, 4f, 8f, 12f };
        private static readonly string[] OPENING_PHRASES = { "Opening dialogue, phrase 1.", "Opening dialogue, phrase 2.", "Opening dialogue, phrase 3." };
        // The cutscene scene of the opening's kind that Level_005's end plays on the way to Level_006.
        public const string LEVEL_005_CUTSCENE = "Cutscene_2";
        private static readonly string[] LEVEL_005_PHRASES = { "Cutscene 2 dialogue, phrase 1.", "Cutscene 2 dialogue, phrase 2.", "Cutscene 2 dialogue, phrase 3." };
        private static readonly bool[] OPENING_SPEAKERS = { true, false, true };

        static partial void MenuCutscenes(SceneBuilder scene, UIManager ui, UIMainMenuWindow menu, UIOptionsWindow options);

        static partial void RegisterCutscenes()
        {
            SceneManager.Register(GameState.STATE.Cutscene_1_Opening.ToString(), () => Opening(OPENING_PHRASES, GameState.STATE.Level_0_Forest, true));
            SceneManager.Register(LEVEL_005_CUTSCENE, () => Opening(LEVEL_005_PHRASES, GameState.STATE.Level_006, false));
            SceneManager.Register("Cutscene", Cutscene);
        }

        /// <summary>The menu's cutscene buttons (its own and the options window's list) and the window they play in.</summary>
        static partial void MenuCutscenes(SceneBuilder scene, UIManager ui, UIMainMenuWindow menu, UIOptionsWindow options)
        {
            CutsceneWindow(scene, ui);
            scene.Object("CutsceneManager", null, typeof(CutsceneManager));
            SceneBuilder.Button(scene.Object("ButtonCutscenes", menu.transform), menu, "ShowCutscenes");
            CutsceneButtons(scene, ((GameObject)SceneBuilder.Get(menu, "cutscenesContainer")).transform, menu);
            CutsceneButtons(scene, ((GameObject)SceneBuilder.Get(options, "cutsceneContainer")).transform, menu);
        }

        /// <summary>The opening: boards shown in turn (a tap skips to the next), a fade, then the dark vision with the intro dialogue
        /// of these phrases, then the next scene. The opening itself is build index 3, the scene without the player where the save
        /// loads for the daily rewards.</summary>
        private static void Opening(string[] phrases, GameState.STATE nextScene, bool loadsSave)
        {
            SceneBuilder scene = new SceneBuilder();
            if (loadsSave)
            {
                scene.Object("GameManager", null, typeof(GameManager));
                CachedPersistence(scene);
            }
            scene.Object("EasyTouch", null, typeof(EasyTouch));
            UIManager ui = scene.UiRoot();
            if (loadsSave)
            {
                DailyRewards(scene, ui);
            }
            IntroStoryBoard storyBoard = scene.Object("IntroStoryBoard", ui.transform, typeof(IntroStoryBoard)).GetComponent<IntroStoryBoard>();
            for (int i = 1; i < OPENING_BOARD_TIMES.Length; i++)
            {
                GameObject board = scene.Object("Board" + i, storyBoard.transform, typeof(UISprite));
                board.GetComponent<UISprite>().spriteName = "intro_board_" + i;
                board.SetActive(false);
                storyBoard.boards.Add(board);
            }
            storyBoard.times.AddRange(OPENING_BOARD_TIMES);
            storyBoard.fadeImage.color = new Color(0f, 0f, 0f, 0f);
            storyBoard.fadeImage.gameObject.SetActive(false);
            storyBoard.darkVision.name = "DarkVision";

            TalkFrameComponent talkFrame = scene.Object("TalkFrame", storyBoard.darkVision.transform, typeof(TalkFrameComponent)).GetComponent<TalkFrameComponent>();
            SceneBuilder.Set(talkFrame, "hasActionButtonsAnd3DCamera", false);
            IntroDialogueController dialogue = scene.Object("IntroDialogue", storyBoard.darkVision.transform, typeof(IntroDialogueController)).GetComponent<IntroDialogueController>();
            dialogue.phrases.AddRange(phrases);
            dialogue.speakers.AddRange(OPENING_SPEAKERS);
            SceneBuilder.Set(dialogue, "nextScene", nextScene);
            GameObject fade = scene.Object("FadeScreen", ui.transform, typeof(UISprite), typeof(TweenAlpha));
            fade.GetComponent<UISprite>().color = Color.black;
            TweenAlpha fadeTween = fade.GetComponent<TweenAlpha>();
            fadeTween.from = 1f;
            fadeTween.to = 0f;
            SceneBuilder.Set(dialogue, "fade", fadeTween);
            scene.Activate();
        }

        /// <summary>The scene CutsceneManager.StartCutscene(cutscene, nextScene) loads: the window plays while the next scene loads.</summary>
        private static void Cutscene()
        {
            SceneBuilder scene = new SceneBuilder();
            UIManager ui = scene.UiRoot();
            CutsceneWindow(scene, ui);
            scene.Object("CutsceneManagers", null, typeof(LoadingSceneManager), typeof(CutsceneManager));
            scene.Activate();
        }

        /// <summary>UICutsceneWindow with its cutscenes, containers, text fade, skip-text area and skip button.</summary>
        private static UICutsceneWindow CutsceneWindow(SceneBuilder scene, UIManager ui)
        {
            UICutsceneWindow window = scene.Window<UICutsceneWindow>(ui, UIEnumIdentifier.UICutsceneWindow);
            window.gameObject.AddComponent<AudioSource>();
            SceneBuilder.Set(window, "allCutscene", CutsceneData());
            foreach (string container in new[] { "containerGeneralCutscene", "containerAsanoCutscene" })
            {
                Transform parent = ((GameObject)SceneBuilder.Get(window, container)).transform;
                string layout = container == "containerAsanoCutscene" ? "Asano" : "General";
                foreach (string field in new[] { "current" + layout + "Image", "current" + layout + "Text" })
                {
                    ((Component)SceneBuilder.Get(window, field)).transform.SetParent(parent, false);
                }
                Tween(((Component)SceneBuilder.Get(window, "current" + layout + "Text")).gameObject.AddComponent<TweenAlpha>());
            }
            foreach (string tween in new[] { "cutsceneFadeTweenAlpha", "parallaxTweenPositon", "wallTweenPosition" })
            {
                Tween((UITweener)SceneBuilder.Get(window, tween));
            }
            ((UILabel)SceneBuilder.Get(window, "gameStatusLabel")).transform.SetParent(((GameObject)SceneBuilder.Get(window, "statusGameObject")).transform, false);
            SceneBuilder.Hide(window, "containerGeneralCutscene", "containerAsanoCutscene", "loadingScreen");
            SceneBuilder.Button(scene.Object("ButtonSkipText", window.transform), window, "OnTextSkiped");
            SceneBuilder.Button(window, "skipButton", "SkipCutscene");
            return window;
        }

        // The window's tweens wait disabled in the scene and last the window's FADE_TIME; its alpha tweens fade in.
        private static void Tween(UITweener tween)
        {
            if (tween is TweenAlpha alpha)
            {
                alpha.from = 0f;
                alpha.to = 1f;
            }
            tween.duration = 1f;
            tween.enabled = false;
        }

        /// <summary>The window's inspector array of cutscenes (private serialized structs), from CUTSCENES.</summary>
        private static Array CutsceneData()
        {
            Type cutsceneType = typeof(UICutsceneWindow).GetNestedType("Cutscene", BindingFlags.NonPublic);
            Type frameType = typeof(UICutsceneWindow).GetNestedType("Frame", BindingFlags.NonPublic);
            Array cutscenes = Array.CreateInstance(cutsceneType, CUTSCENES.Length);
            for (int i = 0; i < CUTSCENES.Length; i++)
            {
                Array frames = Array.CreateInstance(frameType, CUTSCENES[i].frames.Length);
                for (int f = 0; f < frames.Length; f++)
                {
                    frames.SetValue(Struct(frameType, "imageFilename", CUTSCENES[i].frames[f].image, "startPosition", -100f,
                        "endPosition", 100f, "texts", CUTSCENES[i].frames[f].texts), f);
                }
                cutscenes.SetValue(Struct(cutsceneType, "id", CUTSCENES[i].id, "isNightmareCutscene", CUTSCENES[i].nightmare,
                    "audioFilename", "", "backgroundFilename", "", "frames", frames), i);
            }
            return cutscenes;
        }

        private static object Struct(Type type, params object[] fieldsAndValues)
        {
            object value = Activator.CreateInstance(type);
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                type.GetField((string)fieldsAndValues[i]).SetValue(value, fieldsAndValues[i + 1]);
            }
            return value;
        }

        /// <summary>One button a cutscene, its UICutsceneButtonComponent giving ButtonCutscene's argument as NGUI's delegate parameter does.</summary>
        private static void CutsceneButtons(SceneBuilder scene, Transform container, UIMainMenuWindow menu)
        {
            foreach (CutsceneManager.CutsceneEnum id in Enum.GetValues(typeof(CutsceneManager.CutsceneEnum)))
            {
                GameObject gameObject = scene.Object("ButtonCutscene" + id, container, typeof(UICutsceneButtonComponent), typeof(UIButton), typeof(BoxCollider));
                UICutsceneButtonComponent button = gameObject.GetComponent<UICutsceneButtonComponent>();
                button.cutscene = id;
                EventDelegate.Add(gameObject.GetComponent<UIButton>().onClick, () => menu.ButtonCutscene(button.cutscene));
            }
        }
    }
}
