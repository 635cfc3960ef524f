// The scene table: one setup per scene the game loads, creating that scene's objects from the game's own components.
using System;
using Iap;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        public const string FIRST_SCENE = "SplashScreen";

        public static void RegisterAll()
        {
            SceneManager.Register(FIRST_SCENE, SplashScreen);
            SceneManager.Register(GameState.STATE.Menu.ToString(), Menu);
            SceneManager.Register("LoadingScreen", LoadingScreen);
            RegisterCutscenes();
            RegisterLevels();
        }

        // The parts of the scenes written beside this file, one file a part.
        static partial void RegisterCutscenes();
        static partial void RegisterLevels();
        static partial void MapPoints(SceneBuilder scene, Transform worldMapManager);
        static partial void WorldMapWindows(SceneBuilder scene, UIManager ui);
        static partial void ItemPrefabs(SceneBuilder scene, ItemsManager items);

        /// <summary>The splash logo, the expansion-file downloader with its connection check, and the managers the game keeps from here on.</summary>
        private static void SplashScreen()
        {
            SceneBuilder scene = new SceneBuilder();
            KeptManagers(scene);
            UIManager ui = scene.UiRoot();
            scene.Window<UISplashWindow>(ui, UIEnumIdentifier.UISplashWindow);
            UIPreObbDownloaderWindow obbWindow = scene.Window<UIPreObbDownloaderWindow>(ui, UIEnumIdentifier.UIPreObbDownloaderWindow);
            Transform wantToDownload = ((UIPanel)SceneBuilder.Get(obbWindow, "subpanelWantToDownload")).transform;
            Transform noInternet = ((UIPanel)SceneBuilder.Get(obbWindow, "subpanelNoInternetConnection")).transform;
            ((UILabel)SceneBuilder.Get(obbWindow, "labelPopupMessage")).transform.SetParent(((UIPanel)SceneBuilder.Get(obbWindow, "subpanelPopupMessage")).transform, false);
            SceneBuilder.Button(scene.Object("ButtonYes", wantToDownload), obbWindow, "DownloadYesClicked");
            SceneBuilder.Button(scene.Object("ButtonNo", wantToDownload), obbWindow, "DownloadNoClicked");
            SceneBuilder.Button(scene.Object("ButtonRetry", noInternet), obbWindow, "InternetConnectionRetryClicked");
            scene.Object("SplashScreenManager", null, typeof(BushidoObbDownloader), typeof(SplashScreenManager));
            // The build's choice, set at the start: GAME_EXPANSION_FILES=1 uses expansion files.
            SceneBuilder.Set(scene.Find<VersionController>(), "useExpansionFiles", System.Environment.GetEnvironmentVariable("GAME_EXPANSION_FILES") == "1");
            ConnectionCheck(scene);
            scene.Activate();
        }

        /// <summary>The main menu with its options and their credits scroll, over the saved game that CachedPersistenceController holds for Continue.</summary>
        private static void Menu()
        {
            SceneBuilder scene = new SceneBuilder();
            scene.Object("GameManager", null, typeof(GameManager));
            CachedPersistence(scene);
            UIManager ui = scene.UiRoot();
            UIMainMenuWindow menu = scene.Window<UIMainMenuWindow>(ui, UIEnumIdentifier.UIMainMenuWindow);
            SceneBuilder.Button(menu, "goButtonContinue", "ButtonContinueOnClick");
            SceneBuilder.Button(menu, "newGameButton", "ButtonNewGameOnClick");
            SceneBuilder.Button(menu, "optionsButton", "ButtonOptionsOnClick");
            SceneBuilder.Button(menu, "facebookLoginButton", "ButtonFacebookLoginOnClick");
            SceneBuilder.Button(menu, "facebookLogoutButton", "ButtonFacebookLoginOnClick");
            SceneBuilder.Button(scene.Object("ButtonGodNewGame", menu.transform), menu, "ButtonGodNewGameOnClick");
            SceneBuilder.Button(scene.Object("ButtonArena", menu.transform), menu, "ButtonArenaOnClick");
            SceneBuilder.Hide(menu, "cutscenesContainer");
            GameObject signIn = (GameObject)SceneBuilder.Get(menu, "facebookSignInWindow");
            SceneBuilder.Button(scene.Object("ButtonYes", signIn.transform), menu, "OnFacebookSignInYesButton");
            SceneBuilder.Button(scene.Object("ButtonNo", signIn.transform), menu, "OnFacebookSignInNoButton");

            UIOptionsWindow options = scene.Window<UIOptionsWindow>(ui, UIEnumIdentifier.UIOptionsWindow);
            UICreditsWindow credits = scene.Window<UICreditsWindow>(ui, UIEnumIdentifier.UICreditsWindow);
            SceneBuilder.Set(credits, "scrollEndPosition", new Vector3(0f, 2f, 0f));
            SceneBuilder.Set(credits, "scrollSpeed", 1f);
            SceneBuilder.Button(options, "closeOptionsWindowsButton", "ButtonCloseOptionsWindowOnClick");
            SceneBuilder.Button(options, "watchCutscenesButton", "ButtonWatchCutscenesOnClick");
            SceneBuilder.Button(options, "closeCutscenesWindowButton", "ButtonCloseCutscenesWindowOnClick");
            SceneBuilder.Button(SceneBuilder.Button(options, "openCreditsButton", "ButtonOpenCreditsOnClick").gameObject, credits, "Show");
            SceneBuilder.Button(SceneBuilder.Button(options, "closeCreditsWindowButton", "ButtonCloseCreditsOnClick").gameObject, credits, "Close");
            SceneBuilder.Button(options, "facebookConnectionButton", "ButtonFacebookConnectionOnClick");
            SceneBuilder.Button(options, "newGameButton", "ButtonNewGameOnClick");
            SceneBuilder.Button(options, "confirmNewGameButton", "ButtonNewGameConfirmation");
            SceneBuilder.Button(options, "cancelNewGameButton", "ButtonNewGameCancelOnClick");
            SceneBuilder.Button(options, "facebookIconButton", "ButtonFacebookPageOnClick");
            SceneBuilder.Button(options, "twitterIconButton", "ButtonTwitterPageOnClick");
            SceneBuilder.Button(options, "youtubeIconButton", "ButtonYoutubeChannelOnClick");
            SceneBuilder.Button(options, "privacyPolicyButton", "ButtonGoToPrivacyPolicyPageOnClick");
            SceneBuilder.Hide(options, "cutsceneContainer", "creditsContainer", "containerDataLossNotification", "privacyContainer",
                "closeCutscenesWindowButton", "closeCreditsWindowButton", "closeprivacyPolicyButton");
            // Each container with the buttons in it, first the general options that the cutscenes and credits panels hide.
            string[][] containers =
            {
                new[] { "generalOptionsContainer", "watchCutscenesButton", "openCreditsButton", "facebookConnectionButton", "newGameButton", "privacyPolicyButton" },
                new[] { "socialMediaIconsContainer", "facebookIconButton", "twitterIconButton", "youtubeIconButton" },
                new[] { "containerDataLossNotification", "confirmNewGameButton", "cancelNewGameButton" },
            };
            foreach (string[] container in containers)
            {
                Transform parent = ((GameObject)SceneBuilder.Get(options, container[0])).transform;
                for (int i = 1; i < container.Length; i++)
                {
                    ((UIButton)SceneBuilder.Get(options, container[i])).transform.SetParent(parent, false);
                }
            }
            ((UILabel)SceneBuilder.Get(options, "facebookConnectionDynamicLabel")).transform.SetParent(((UIButton)SceneBuilder.Get(options, "facebookConnectionButton")).transform, false);

            MenuCutscenes(scene, ui, menu, options);
            Engagement(scene, ui);
            scene.Object("MenuSceneManager", null, typeof(MenuSceneManager));
            scene.Activate();
        }

        /// <summary>The loading screen: its window shows the progress while the target level loads.</summary>
        private static void LoadingScreen()
        {
            SceneBuilder scene = new SceneBuilder();
            UIManager ui = scene.UiRoot();
            scene.Window<UILoadingWindow>(ui, UIEnumIdentifier.UILoadingWindow);
            scene.Object("LoadingManagers", null, typeof(LoadingSceneManager), typeof(LoadingWindowManager));
            scene.Activate();
        }

        /// <summary>The managers the game makes once, in its first scene, and keeps through every load (they listen to the save, to static
        /// events and to OnLevelWasLoaded): the save with its default and god data, version, DeltaDNA bridge, the in-app store, analytics,
        /// sign-in, engagements, notifications, and the world map with its points.</summary>
        private static void KeptManagers(SceneBuilder scene)
        {
            foreach (Type manager in new[] { typeof(PersistenceManager), typeof(VersionController), typeof(DeltaDnaBridge), typeof(BushidoIapManager),
                typeof(AnalyticsManager), typeof(FacebookIntegrationManager), typeof(EngagementManager), typeof(NotifyManager), typeof(WorldMapManager) })
            {
                UnityEngine.Object.DontDestroyOnLoad(scene.Object(manager.Name, null, manager));
            }
            PersistenceManager persistence = scene.Find<PersistenceManager>();
            SceneBuilder.Set(persistence, "defaultStateDataXml", Resources.Load<TextAsset>("xml/DefaultStateData"));
            SceneBuilder.Set(persistence, "godStateDataXml", Resources.Load<TextAsset>("xml/GodStateData"));
            MapPoints(scene, scene.Find<WorldMapManager>().transform);
        }

        /// <summary>The connection check, looking up the build's choice of host: GAME_CONNECTION_HOST, this machine unless set, so that
        /// runs never reach the internet.</summary>
        internal static void ConnectionCheck(SceneBuilder scene)
        {
            InternetConnectionManager connection = scene.Object("InternetConnectionManager", null, typeof(InternetConnectionManager)).GetComponent<InternetConnectionManager>();
            SceneBuilder.Set(connection, "hostToCheck", System.Environment.GetEnvironmentVariable("GAME_CONNECTION_HOST") ?? "localhost");
        }

        /// <summary>CachedPersistenceController, which stands in for the player where there is none: the save's level, mon and items
        /// (in an emulated backpack and equipment, made by ItemsManager), saved back when a reward or purchase adds to them.</summary>
        internal static void CachedPersistence(SceneBuilder scene)
        {
            ItemPrefabs(scene, scene.Object("ItemsManager", null, typeof(ItemsManager)).GetComponent<ItemsManager>());
            GameObject inventory = scene.Object("PlayerEmulatedInventory", null, typeof(Backpack), typeof(EquipmentManager));
            EquipmentSlots(inventory.GetComponent<EquipmentManager>());
            CachedPersistenceController cached = scene.Object("CachedPersistenceController", null, typeof(CachedPersistenceController)).GetComponent<CachedPersistenceController>();
            SceneBuilder.Set(cached, "playerEmulatedBackpack", inventory.GetComponent<Backpack>());
            SceneBuilder.Set(cached, "playerEmulatedEquipment", inventory.GetComponent<EquipmentManager>());
        }
    }
}
