/*
 * Turns gameplay, economy, store and app lifecycle callbacks into DeltaDNA analytics events. One
 * scene object registers itself as Instance in Awake. Start hooks the IAP manager's purchase
 * callback and, only when DeltaDnaBridge reports the bridge working, the trade service and the
 * persistence save/load callbacks, then records a first sceneLoaded event. Public methods called
 * by game code, and the private handlers, each build a string-keyed dictionary from player,
 * world-map and statistics singletons and pass it to DDNA.Instance.RecordEvent. Lifetime money
 * counters live here and round-trip through PersistenceStateData, and uploads are forced at key
 * points such as quitting.
 */
using DeltaDNA;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

using Iap;

/// <summary>
/// Expected to exist once in the running game. A second copy only logs an error, and Instance keeps
/// pointing at the first one.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Passed to PlayerAbandonedLevel and sent as its name text in the abandonReason field, for
    /// example Restart becomes "Restart".
    /// </summary>
    public enum AbandonedLevelReasonEnum
    {
        Restart,
        MainMenu,
        WorldMap,
        Forced
    }

    /// <summary>
    /// OnTradeTransactionHappened picks PURCHASE when the player is the buyer and SALE when the
    /// player is the seller.
    /// </summary>
    public enum TransactionTypeEnum
    {
        SALE,
        PURCHASE,
        TRADE
    }

    /// <summary>
    /// PlayerPrefs flag read with a default of 1, so a missing key counts as the first run;
    /// TriggerDefaultEvents sets it to 0 once newPlayer is recorded.
    /// </summary>
    private static readonly string PF_KEY_FIRST_RUN = "DDSDK_FIRST_RUN";

    /// <summary>
    /// deathType values chosen by PlayerDied, checked in this priority: fall, death area,
    /// defenceless, boss fight, then gang fight as the fallback.
    /// </summary>
    private const string DEATHTYPE_FALL = "Fall";
    private const string DEATHTYPE_DEFENSELESS = "Defenseless";
    private const string DEATHTYPE_DEATHAREA = "DeathArea";
    private const string DEATHTYPE_GANGFIGHT = "GangFight";
    private const string DEATHTYPE_BOSSFIGHT = "BossFight";

    /// <summary>
    /// Lifetime in-game money counters; they grow only through the PlayerEarned/Spent calls while
    /// the bridge works, and they are replaced wholesale by OnStateDataLoaded.
    /// </summary>
    private int playerMoneyLifetimeEarned = 0;
    private int playerMoneyLifetimeSpent = 0;
    private int playerRealMoneyLifetimeSpent = 0;
    /// <summary>
    /// Time.time at the last scene load; levelCompleted reports the rounded difference, e.g. loaded
    /// at 12.4 s and completed at 95.0 s gives 82.6, sent as 83.
    /// </summary>
    private float levelStartTime;
    /// <summary>
    /// Reset on every scene load and after each recorded death, so survivalElapsedPlaytime measures
    /// from whichever of the two came later.
    /// </summary>
    private float lastDeathTime;
    /// <summary>
    /// Refreshed every frame because OnApplicationQuit reads this cached value rather than
    /// Time.time.
    /// </summary>
    private float timeSinceApplicationStart;

    private static AnalyticsManager instance;

    #region PROPERTIES

    /// <summary>
    /// Null until the first AnalyticsManager has run Awake, so callers during early startup must
    /// check it.
    /// </summary>
    public static AnalyticsManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Public setter so persistence loading can overwrite it; no range check is made, so any int is
    /// accepted.
    /// </summary>
    public int PlayerMoneyLifetimeEarned
    {
        get
        {
            return playerMoneyLifetimeEarned;
        }
        set
        {
            playerMoneyLifetimeEarned = value;
        }
    }

    public int PlayerMoneyLifetimeSpent
    {
        get
        {
            return playerMoneyLifetimeSpent;
        }
        set
        {
            playerMoneyLifetimeSpent = value;
        }
    }

    public int PlayerRealMoneyLifetimeSpent
    {
        get
        {
            return playerRealMoneyLifetimeSpent;
        }
        set
        {
            playerRealMoneyLifetimeSpent = value;
        }
    }

    #endregion

    #region UNITY

    /// <summary>
    /// Registration happens in Awake so other scripts can reach Instance from their Start. Flow id
    /// 1000 is always logged to the console, because TrackInitialCodeFlow logs before it checks the
    /// bridge.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogError("[AnalyticsManager] AnalyticsManager has multiple instances and it should have only one.", this);
        }

        TrackInitialCodeFlow(1000, "1000) On Awake of AnalyticsManager.");
    }

    /// <summary>
    /// The IAP hook is attached whatever the bridge state; its handler checks the bridge itself.
    /// The trade and persistence hooks are attached only if the bridge works at this moment. If it
    /// doesn't, the lifetime counters are never saved or loaded through this class.
    /// </summary>
    private void Start()
    {
        if (BushidoIapManager.Instance != null)
        {
            BushidoIapManager.Instance.OnStoreProductAcquired += OnStoreProductAcquired;
        }

        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            TradeService.OnTransactionHappened += OnTradeTransactionHappened;

            if (PersistenceManager.Instance != null)
            {
                PersistenceManager.Instance.OnStateDataLoaded += OnStateDataLoaded;
                PersistenceManager.Instance.OnWillSaveStateData += OnWillSaveStateData;
            }

            // Covers the scene already open when this object starts; later loads are reported from
            // OnLevelWasLoaded.
            SceneLoaded();

            TrackInitialCodeFlow(1001, "1001) On Start of AnalyticsManager.");
        }
    }

    /// <summary>
    /// Detaches only the persistence handlers. The null check avoids an error when
    /// PersistenceManager is destroyed before this object.
    /// </summary>
    private void OnDestroy()
    {
        if (PersistenceManager.Instance != null)
        {
            PersistenceManager.Instance.OnStateDataLoaded -= OnStateDataLoaded;
            PersistenceManager.Instance.OnWillSaveStateData -= OnWillSaveStateData;
        }
    }

    private void Update()
    {
        // Time.time is seconds since the game started, so at quit this holds the session length as
        // of the last frame.
        timeSinceApplicationStart = Time.time;
    }

    /// <summary>
    /// Unity message sent after each scene load. Both timers restart here, so level and survival
    /// durations begin when the scene finishes loading.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            levelStartTime = Time.time;
            lastDeathTime = Time.time;

            Scene scene = SceneManager.GetActiveScene();

            // SplashScreen loads are not reported as sceneLoaded.
            if (scene.name != "SplashScreen")
            {
                SceneLoaded();
            }

            scene = SceneManager.GetActiveScene();

            // The scene name is read again, but the active scene is the same one, so this is the
            // scene just loaded.
            if (scene.name == "Menu")
            {
                TrackInitialCodeFlow(2, "2) Menu scene loaded.");
            }

			// Initial upload when playing normally.
			if (SceneManager.GetActiveScene().name == GameState.STATE.Level_0_Forest.ToString())
			{
				// Compared against the enum member's name, so the scene must be named exactly
				// Level_0_Forest. Upload sends the queued events right away.
				Singleton<DDNA>.Instance.Upload();
			}
        }
    }

    #endregion

    /// <summary>
    /// Writes msg to the console every time, then records it with its numeric id and the bundle
    /// data only when the bridge works. This class sends ids 1000, 1001 and 2.
    /// </summary>
    public void TrackInitialCodeFlow(int id, string msg)
    {
        Debug.Log(msg);

        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("trackInitialCodeFlowId", id);
            eventData.Add("trackInitialCodeFlowMsg", msg);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("trackInitialCodeFlow", eventData);
        }
    }

    /// <summary>
    /// On the first run, records newPlayer before anything else. On every call, records gameStarted
    /// and clientDevice and then uploads everything queued, so the caller decides how often these
    /// repeat.
    /// </summary>
    public void TriggerDefaultEvents()
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            // Only the first run.
            if (PlayerPrefs.GetInt(PF_KEY_FIRST_RUN, 1) > 0)
            {
                // Identity fields sent only once per install: bundle data plus the country code.
                EventBuilder newPlayerBuilder = new EventBuilder()
                    .AddParam("bundleIndentifier", VersionController.Instance.BundleIdentifier)
                    .AddParam("bundleVersion", VersionController.Instance.BundleVersion)
                    .AddParam("userCountry", ClientInfo.CountryCode);

                // birthYear is estimated as the current year minus the stored minimum age, e.g. a
                // stored 18 gives the current year minus 18. It is sent only when the key exists.
                if (PlayerPrefs.HasKey("FB_AgeRange_Min"))
                {
                    newPlayerBuilder.AddParam("birthYear", DateTime.Now.Year - PlayerPrefs.GetInt("FB_AgeRange_Min"));
                }

                if (PlayerPrefs.HasKey("FB_Gender"))
                {
                    // Sent upper-cased, so a stored "male" goes out as "MALE".
                    newPlayerBuilder.AddParam("gender", PlayerPrefs.GetString("FB_Gender").ToUpper());
                }

                DDNA.Instance.RecordEvent("newPlayer", newPlayerBuilder.ToDictionary());

                // Cleared and saved at once, so a crash later in the session does not make the
                // next start send newPlayer again.
                PlayerPrefs.SetInt(PF_KEY_FIRST_RUN, 0);
                PlayerPrefs.Save();
            }

            // Every time the default events are triggered.
            EventBuilder gameStartedBuilder = new EventBuilder()
                .AddParam("bundleIndentifier", VersionController.Instance.BundleIdentifier)
                .AddParam("bundleVersion", VersionController.Instance.BundleVersion)
                .AddParam("clientVersion", DDNA.Instance.ClientVersion)
                .AddParam("pushNotificationToken", DDNA.Instance.PushNotificationToken)
                .AddParam("androidRegistrationID", DDNA.Instance.AndroidRegistrationID)
                .AddParam("userLocale", ClientInfo.Locale);

            // Push token and registration id come from the DDNA instance as they stand at this
            // call.
            DDNA.Instance.RecordEvent("gameStarted", gameStartedBuilder.ToDictionary());

            EventBuilder clientDeviceBuilder = new EventBuilder()
                .AddParam("bundleIndentifier", VersionController.Instance.BundleIdentifier)
                .AddParam("bundleVersion", VersionController.Instance.BundleVersion)
                .AddParam("deviceName", ClientInfo.DeviceName)
                .AddParam("deviceType", ClientInfo.DeviceType)
                .AddParam("hardwareVersion", ClientInfo.DeviceModel)
                .AddParam("operatingSystem", ClientInfo.OperatingSystem)
                .AddParam("operatingSystemVersion", ClientInfo.OperatingSystemVersion)
                .AddParam("manufacturer", ClientInfo.Manufacturer)
                .AddParam("timezoneOffset", ClientInfo.TimezoneOffset)
                .AddParam("userLanguage", ClientInfo.LanguageCode);

            DDNA.Instance.RecordEvent("clientDevice", clientDeviceBuilder.ToDictionary());

            // Forces the three events out now rather than waiting for the SDK's own upload
            // schedule.
            DDNA.Instance.Upload();
        }
    }

    /// <summary>
    /// Can be called from the menu, where the player object may not exist. Level and money
    /// therefore go through the fallback helpers, but WorldMapManager.Instance must exist.
    /// </summary>
    public void MenuContinueGame()
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("userLevel", GetUserLevel());
            eventData.Add("nextLevel", EnumUtils.ParseToString<GameState.STATE>(WorldMapManager.Instance.GetNext()));
            eventData.Add("currentLevel", EnumUtils.ParseToString<GameState.STATE>(WorldMapManager.Instance.GetCurrent()));
            eventData.Add("money", GetPlayerMoney());
            eventData.Add("moneyLifetimeEarned", playerMoneyLifetimeEarned);
            eventData.Add("moneyLifetimeSpent", playerMoneyLifetimeSpent);
            eventData.Add("realMoneyLifetimeSpent", playerRealMoneyLifetimeSpent);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("continue", eventData);
        }
    }

    /// <summary>
    /// Counting only happens while the bridge works, so earnings made while it is off never reach
    /// the lifetime totals or the save data.
    /// </summary>
    public void PlayerEarnedMoney(int howMuch)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            PlayerMoneyLifetimeEarned += howMuch;
        }
    }

    public void PlayerSpentMoney(int howMuch)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            PlayerMoneyLifetimeSpent += howMuch;
        }
    }

    public void PlayerSpentRealMoney(int howMuch)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            PlayerRealMoneyLifetimeSpent += howMuch;
        }
    }

    /// <summary>
    /// Reads the live player component directly, so PlayerController.Instance must be non-null
    /// here. Money comes from the component, not from the GetPlayerMoney fallback.
    /// </summary>
    public void PlayerUpLevel()
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            PlayerComponent player = PlayerController.Instance.getPlayerComponent();

            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("userLevel", GetUserLevel());
            eventData.Add("currentLevel", EnumUtils.ParseToString<GameState.STATE>(GameState.currentState));
            eventData.Add("areaInTheLevel", player.AreaInTheLevel);
            eventData.Add("money", player.GetMon());
            eventData.Add("moneyLifetimeEarned", playerMoneyLifetimeEarned);
            eventData.Add("moneyLifetimeSpent", playerMoneyLifetimeSpent);
            eventData.Add("realMoneyLifetimeSpent", playerRealMoneyLifetimeSpent);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("characterLevelUp", eventData);
        }
    }

    public void PlayerCompletedLevel()
    {
        // The PlayerController check lets calls outside gameplay do nothing. WorldMapManager,
        // StatisticsManager and PlayerComponent instances are still used without checks.
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking && PlayerController.Instance != null)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("userLevel", GetUserLevel());
            eventData.Add("currentLevel", EnumUtils.ParseToString<GameState.STATE>(WorldMapManager.Instance.GetCurrent()));
            eventData.Add("nextLevel", EnumUtils.ParseToString<GameState.STATE>(WorldMapManager.Instance.GetNext()));
            // Seconds since the scene loaded, rounded to the nearest whole second.
            eventData.Add("levelElapsedPlaytime", Mathf.RoundToInt(Time.time - levelStartTime));
            // Each victory* count is the size of one statistic list in the current try's
            // statistics.
            eventData.Add("victoryBossStatistic", StatisticsManager.Instance.NewStatisticTry.BossStatistic.Count);
            eventData.Add("victoryEnemyStatistic", StatisticsManager.Instance.NewStatisticTry.EnemyStatistic.Count);
            eventData.Add("victoryFlawlessStatistic", StatisticsManager.Instance.NewStatisticTry.FlawlessStatistic.Count);
            eventData.Add("victoryHazardStatistic", StatisticsManager.Instance.NewStatisticTry.HazardStatistic.Count);
            eventData.Add("victoryMeleeStatistic", StatisticsManager.Instance.NewStatisticTry.MeleeStatistic.Count);
            eventData.Add("victoryRangedStatistic", StatisticsManager.Instance.NewStatisticTry.RangedStatistic.Count);
            eventData.Add("victorySecretStatistic", StatisticsManager.Instance.NewStatisticTry.SecretStatistic.Count);
            eventData.Add("victoryStealthStatistic", StatisticsManager.Instance.NewStatisticTry.StealthStatistic.Count);
            eventData.Add("victoryStrikeCounterStatistic", StatisticsManager.Instance.NewStatisticTry.StrikeCounterStatistic.Count);
            eventData.Add("victoryDestroyStatistic", StatisticsManager.Instance.NewStatisticTry.DestroyStatistic.Count);
            eventData.Add("victoryRescueStatistic", StatisticsManager.Instance.NewStatisticTry.RescueStatistic.Count);
            eventData.Add("victoryCollectStatistic", StatisticsManager.Instance.NewStatisticTry.CollectStatistic.Count);
            // Star flags for the current map point. MapPoints is indexed by GetCurrent(), so the
            // current state must be a key of that map.
            eventData.Add("victoryFirstStar", WorldMapManager.Instance.MapPoints[WorldMapManager.Instance.GetCurrent()].FirstStarReached);
            eventData.Add("victorySecondStar", WorldMapManager.Instance.MapPoints[WorldMapManager.Instance.GetCurrent()].SecondStarReached);
            eventData.Add("victoryThirdStar", WorldMapManager.Instance.MapPoints[WorldMapManager.Instance.GetCurrent()].ThirdStarReached);
            eventData.Add("money", PlayerComponent.Instance.GetMon());
            eventData.Add("moneyLifetimeEarned", playerMoneyLifetimeEarned);
            eventData.Add("moneyLifetimeSpent", playerMoneyLifetimeSpent);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);
            // Totals come from WorldMapManager; the per-level entries index fixed states, so each
            // of those states must exist in MapPoints.
            eventData.Add("replayTotal", WorldMapManager.Instance.CalculateMapPointsReplays());
            eventData.Add("replayLevel01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_001].Replay);
            eventData.Add("replayLevel02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_002].Replay);
            eventData.Add("replayLevel03", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_003].Replay);
            eventData.Add("replayLevel04", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_004].Replay);
            eventData.Add("replayLevel05", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_005].Replay);
            eventData.Add("replayLevel06", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_006].Replay);
            eventData.Add("replayNightmare01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X1_Nightmare].Replay);
            eventData.Add("replayNightmare02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X2_Nightmare].Replay);
            eventData.Add("starsTotal", WorldMapManager.Instance.CalculateMapPointsStars());
            eventData.Add("starsLevel01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_001].Stars);
            eventData.Add("starsLevel02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_002].Stars);
            eventData.Add("starsLevel03", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_003].Stars);
            eventData.Add("starsLevel04", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_004].Stars);
            eventData.Add("starsLevel05", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_005].Stars);
            eventData.Add("starsLevel06", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_006].Stars);
            eventData.Add("starsNightmare01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X1_Nightmare].Stars);
            eventData.Add("starsNightmare02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X2_Nightmare].Stars);

            // victoryXp stays 0 when no basis statistics exist for the current level, such as on a
            // first clear; otherwise it is computed from the basis and the new try.
            float startingXp = 0.0f;
            if (StatisticsManager.Instance.BasisStatistics.ContainsKey(WorldMapManager.Instance.GetCurrent()))
            {
                startingXp = GameStateStatistics.TotalGameStateXpGainOnNewTry(StatisticsManager.Instance.BasisStatistics[WorldMapManager.Instance.GetCurrent()], StatisticsManager.Instance.NewStatisticTry);
            }
            eventData.Add("victoryXp", startingXp);

            DDNA.Instance.RecordEvent("levelCompleted", eventData);
        }
    }

    /// <summary>
    /// attackerController is used only when neither flag is set, so falls and death areas may pass
    /// a null attacker.
    /// </summary>
    public void PlayerDied(AbstractCharacterController attackerController, bool byFall, bool byDeathArea)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            string deathType;

            if (byFall)
            {
                deathType = DEATHTYPE_FALL;
            }
            else if (byDeathArea)
            {
                deathType = DEATHTYPE_DEATHAREA;
            }
            else if (PlayerController.Instance.getPlayerComponent().GetPreDefinedAttackedResult(attackerController.GetCharacterComponent()) == CombatService.AttackResult.DEFENCELESS)
            {
                // Defenceless is decided by the player component's predefined attack result
                // against the attacker's character.
                deathType = DEATHTYPE_DEFENSELESS;
            }
            else
            {
                // The as-cast gives null for any attacker that isn't an EnemyComponent, and such
                // deaths count as GangFight, as do deaths to non-boss enemies.
                EnemyComponent enemyComponent = attackerController.GetCharacterComponent() as EnemyComponent;

                if (enemyComponent != null && enemyComponent.IsBoss)
                {
                    deathType = DEATHTYPE_BOSSFIGHT;
                }
                else
                {
                    deathType = DEATHTYPE_GANGFIGHT;
                }
            }

            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("deathType", deathType);
            eventData.Add("currentLevel", EnumUtils.ParseToString<GameState.STATE>(GameState.currentState));
            eventData.Add("areaInTheLevel", PlayerController.Instance.getPlayerComponent().AreaInTheLevel);
            eventData.Add("userLevel", GetUserLevel());
            // E.g. scene loaded at 10 s and death at 40 s gives 30; a next death at 55 s gives 15.
            eventData.Add("survivalElapsedPlaytime", Mathf.RoundToInt(Time.time - lastDeathTime));
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("playerDeath", eventData);

            // Reset only after the event is recorded, so the value just sent still measured from
            // the previous death.
            lastDeathTime = Time.time;
        }
    }

    /// <summary>
    /// The player component is read unguarded, so this must only be called while a player exists.
    /// </summary>
    public void PlayerAbandonedLevel(AbandonedLevelReasonEnum reason)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("abandonReason", EnumUtils.ParseToString<AbandonedLevelReasonEnum>(reason));
            eventData.Add("currentLevel", EnumUtils.ParseToString<GameState.STATE>(GameState.currentState));
            eventData.Add("areaInTheLevel", PlayerController.Instance.getPlayerComponent().AreaInTheLevel);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);
            eventData.Add("userLevel", GetUserLevel());

            DDNA.Instance.RecordEvent("levelAbandoned", eventData);
        }
    }

    /// <summary>
    /// Sends the area id the caller passes, not the player component's current area.
    /// </summary>
    public void PlayerReachedAreaInLevel(int areaId)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("currentLevel", EnumUtils.ParseToString<GameState.STATE>(GameState.currentState));
            eventData.Add("areaInTheLevel", areaId);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("levelProgress", eventData);
        }
    }
    
	/// <summary>
	/// The from and to states are sent as their enum names, along with the rice spent, which may be
	/// zero.
	/// </summary>
	public void OnTravelHappened(bool isFastTravel, GameState.STATE from, GameState.STATE to, int riceQuantitySpent)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("isFastTravel", isFastTravel);
            eventData.Add("travelRiceSpent", riceQuantitySpent);
            eventData.Add("travelFrom", EnumUtils.ParseToString<GameState.STATE>(from));
            eventData.Add("travelTo", EnumUtils.ParseToString<GameState.STATE>(to));
            eventData.Add("userLevel", GetUserLevel());
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("travel", eventData);
        }
    }

    /// <summary>
    /// Falls back from the live player to the cached save data, and returns 0 when neither exists,
    /// for example early at startup.
    /// </summary>
    private int GetUserLevel()
    {
        if (PlayerController.Instance != null)
        {
            return PlayerController.Instance.getPlayerComponent().GetLevel();
        }
        else if (CachedPersistenceController.Instance != null)
        {
            return CachedPersistenceController.Instance.GetLevel();
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Same fallback chain as GetUserLevel, applied to the player's money.
    /// </summary>
    private int GetPlayerMoney()
    {
        if (PlayerController.Instance != null)
        {
            return PlayerController.Instance.getPlayerComponent().GetMon();
        }
        else if (CachedPersistenceController.Instance != null)
        {
            return CachedPersistenceController.Instance.GetMoney();
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Trades between two non-player traders are ignored. When the player is the buyer the event is
    /// a PURCHASE, otherwise a SALE.
    /// </summary>
    private void OnTradeTransactionHappened(Item item, int quantity, Trader seller, Trader buyer, int moneySpent)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            if (buyer.CharacterComponent.IsPlayer || seller.CharacterComponent.IsPlayer)
            {
                TransactionTypeEnum transactionType = buyer.CharacterComponent.IsPlayer ? TransactionTypeEnum.PURCHASE : TransactionTypeEnum.SALE;

                Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

                eventData.Add("transactionType", transactionType);
                eventData.Add("purchasedItemId", item.ItemData.Id);
                eventData.Add("purchasedItemName", item.ItemData.Name);
                eventData.Add("purchasedItemQuantity", quantity);
                eventData.Add("moneySpent", moneySpent);
                eventData.Add("currentLevel", EnumUtils.ParseToString<GameState.STATE>(GameState.currentState));
                eventData.Add("nextLevel", WorldMapManager.Instance.GetNext());
                // Reads PlayerController and PlayerComponent instances directly, so this handler
                // expects a live player.
                eventData.Add("userLevel", PlayerController.Instance.getPlayerComponent().GetLevel());
                eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
                eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);
                eventData.Add("money", PlayerComponent.Instance.GetMon());
                eventData.Add("moneyLifetimeEarned", playerMoneyLifetimeEarned);
                eventData.Add("moneyLifetimeSpent", playerMoneyLifetimeSpent);
                eventData.Add("replayTotal", WorldMapManager.Instance.CalculateMapPointsReplays());
                eventData.Add("replayLevel01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_001].Replay);
                eventData.Add("replayLevel02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_002].Replay);
                eventData.Add("replayLevel03", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_003].Replay);
                eventData.Add("replayLevel04", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_004].Replay);
                eventData.Add("replayLevel05", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_005].Replay);
                eventData.Add("replayLevel06", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_006].Replay);
                eventData.Add("replayNightmare01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X1_Nightmare].Replay);
                eventData.Add("replayNightmare02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X2_Nightmare].Replay);
                eventData.Add("starsTotal", WorldMapManager.Instance.CalculateMapPointsStars());
                eventData.Add("starsLevel01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_001].Stars);
                eventData.Add("starsLevel02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_002].Stars);
                eventData.Add("starsLevel03", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_003].Stars);
                eventData.Add("starsLevel04", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_004].Stars);
                eventData.Add("starsLevel05", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_005].Stars);
                eventData.Add("starsLevel06", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_006].Stars);
                eventData.Add("starsNightmare01", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X1_Nightmare].Stars);
                eventData.Add("starsNightmare02", WorldMapManager.Instance.MapPoints[GameState.STATE.Level_X2_Nightmare].Stars);

                DDNA.Instance.RecordEvent("bushidoTransaction", eventData);
            }
        }
    }

    #region IAP

    /// <summary>
    /// Builds a DeltaDNA transaction event for a completed store purchase. Granted items and Mon
    /// are recorded as products received, the localized price as real currency spent, and on Google
    /// Play the signed receipt is attached before an immediate upload.
    /// </summary>
    private void OnStoreProductAcquired(UnityEngine.Purchasing.Product product, BushidoIapAssets.ProductExtraData extraData)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            EventBuilder transactionBuilder = new EventBuilder();

            transactionBuilder.AddParam("platform", ClientInfo.Platform);
            transactionBuilder.AddParam("productID", product.definition.id);

            ProductBuilder productsReceived = new ProductBuilder();

            // ItemsIds may be null, in which case only the Mon amount is listed as received.
            if (extraData.ItemsIds != null)
            {
                foreach (KeyValuePair<string, int> item in extraData.ItemsIds)
                {
                    // Each entry maps an item id to its quantity; the item type is sent as "None".
                    productsReceived.AddItem(item.Key, "None", item.Value);
                }
            }

            // Added even when extraData.Mon is 0.
            productsReceived.AddVirtualCurrency("Mon", "GRIND", extraData.Mon);

            ProductBuilder productsSpent = new ProductBuilder();

            // The SDK converts the decimal localized price into an integer amount in the
            // currency's minor units, e.g. 0.99 in USD gives 99.
            int convertedCurrency = DeltaDNA.Product.ConvertCurrency(product.metadata.isoCurrencyCode, product.metadata.localizedPrice);
            productsSpent.AddRealCurrency(product.metadata.isoCurrencyCode, convertedCurrency);

            transactionBuilder.AddParam("productsReceived", productsReceived);
            transactionBuilder.AddParam("productsSpent", productsSpent);
            transactionBuilder.AddParam("transactionName", product.definition.id);
            transactionBuilder.AddParam("transactionType", "PURCHASE");

            // Payload carries the product json and the google signature.
            var receipt = DeltaDNA.MiniJSON.Json.Deserialize(product.receipt) as Dictionary<string, object>;

            // The Unity IAP receipt is JSON whose Payload, on Google Play, is itself a JSON string
            // holding the purchase json and its signature. If either level fails to parse into an
            // object with these keys, the event goes out without server or receipt fields.
            if (receipt != null && receipt.ContainsKey("Payload"))
            {
                var payload = DeltaDNA.MiniJSON.Json.Deserialize(receipt["Payload"].ToString()) as Dictionary<string, object>;

                if (payload != null && payload.ContainsKey("json") && payload.ContainsKey("signature"))
                {
                    Debug.Log(payload["json"]);

                    transactionBuilder.AddParam("transactionServer", "GOOGLE");
                    transactionBuilder.AddParam("transactionReceipt", payload["json"]);
                    transactionBuilder.AddParam("transactionReceiptSignature", payload["signature"]);
                }
            }

            transactionBuilder.AddParam("bundleVersion", VersionController.Instance.BundleVersion);

            // Same age and gender estimate as in the newPlayer event; both are added only when the
            // keys exist.
            if (PlayerPrefs.HasKey("FB_AgeRange_Min"))
            {
                transactionBuilder.AddParam("birthYear", DateTime.Now.Year - PlayerPrefs.GetInt("FB_AgeRange_Min"));
            }

            if (PlayerPrefs.HasKey("FB_Gender"))
            {
                transactionBuilder.AddParam("gender", PlayerPrefs.GetString("FB_Gender").ToUpper());
            }

            DDNA.Instance.RecordEvent("transaction", transactionBuilder.ToDictionary());

            // Uploaded immediately so the purchase is not left waiting in the local queue.
            DDNA.Instance.Upload();
        }
    }

    #endregion

    /// <summary>
    /// The current level is the active scene's name, not an enum name. WorldMapManager.Instance
    /// must exist here.
    /// </summary>
    private void SceneLoaded()
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("currentLevel", SceneManager.GetActiveScene().name);
            eventData.Add("nextLevel", WorldMapManager.Instance.GetNext());
            eventData.Add("moneyLifetimeEarned", playerMoneyLifetimeEarned);
            eventData.Add("moneyLifetimeSpent", playerMoneyLifetimeSpent);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("sceneLoaded", eventData);
        }
    }

    /// <summary>
    /// Uses the cached per-frame time; the upload is forced because the app is closing and queued
    /// events could otherwise wait until a later session.
    /// </summary>
    void OnApplicationQuit()
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            int sessionElapsedPlaytime = Mathf.RoundToInt(timeSinceApplicationStart);
            eventData.Add("sessionElapsedPlaytime", sessionElapsedPlaytime);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("gameEnded", eventData);

			// Force upload.
			Singleton<DDNA>.Instance.Upload();

            Debug.Log("Sent gameEnded event, sessionElapsedPlaytime: " + sessionElapsedPlaytime);
        }
    }

    /// <summary>
    /// focus is true when the app gains focus and false when it loses it; each change is recorded
    /// as a separate event.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (DeltaDnaBridge.Instance.IsAnalyticsBridgeWorking)
        {
            Debug.Log("Analytics:OnApplicationFocus:" + focus);

            Dictionary<string, System.Object> eventData = new Dictionary<string, System.Object>();

            eventData.Add("focusOn", focus);
            eventData.Add("bundleIndentifier", VersionController.Instance.BundleIdentifier);
            eventData.Add("bundleVersion", VersionController.Instance.BundleVersion);

            DDNA.Instance.RecordEvent("applicationFocus", eventData);
        }
    }

    #region PERSISTENCE

    /// <summary>
    /// Called before the save is written, so the three counters go into that save.
    /// </summary>
    void OnWillSaveStateData(PersistenceStateData data)
    {
        data.PlayerMoneyLifetimeEarned = PlayerMoneyLifetimeEarned;
        data.PlayerMoneyLifetimeSpent = PlayerMoneyLifetimeSpent;
        data.PlayerRealMoneyLifetimeSpent = PlayerRealMoneyLifetimeSpent;
    }

    /// <summary>
    /// Overwrites the in-memory counters with the loaded values, discarding anything counted since
    /// startup but before the load.
    /// </summary>
    void OnStateDataLoaded(PersistenceStateData data)
    {
        PlayerMoneyLifetimeEarned = data.PlayerMoneyLifetimeEarned;
        PlayerMoneyLifetimeSpent = data.PlayerMoneyLifetimeSpent;
        PlayerRealMoneyLifetimeSpent = data.PlayerRealMoneyLifetimeSpent;
    }

    #endregion
}
