/*
 * Holds one snapshot of saved player progress and settings and converts it to and from XML.
 * GenerateXmlData writes every field into a RootData element with one child section per area.
 * PopulateData reads such a tree back section by section, looking each section up by name and
 * using a fixed default for most scalars whose element is absent. Because PopulateData appends to
 * the lists made by the constructor, it expects a fresh instance, which is how DeepCopy uses it
 * after a round-trip through XML text. The static helpers find or blank an inventory entry by its
 * "Id" key across the backpack and equipment lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Disposal only empties the lists and drops their references. After Dispose the list properties
/// return null, so the instance is not fit for GenerateXmlData or PopulateData again.
/// </summary>
public class PersistenceStateData : IDisposable
{
    bool isDefaultStateData;
    int persistenceStateDataVersion;
    Vector3 playerLastPosition;
    Vector3 playerLastOrientation;
    float totalExperience;
    int level;
    int mon;
    int powerPoints;
    int skillPoints;
    float currentHealth;
    /// <summary>
    /// Event strings are stored verbatim, one Event element each, in list order.
    /// </summary>
    List<string> activeEvents;
    List<string> questItemsPersistenceData;
    /// <summary>
    /// One slot per equipped power. The constructor makes four slots, and PopulateData resizes the
    /// array to the number of EquipedKiPower elements it finds.
    /// </summary>
    KiPowers.KiPowerBase.IdEnum[] equipedKiPowerIds;
    List<Dictionary<string, string>> playerKiPowersPersistenceData;
    /// <summary>
    /// Backpack, equipment and storage entries are name-to-value maps carrying an "Id" key. A null
    /// entry marks an empty slot and keeps the other entries at their positions.
    /// </summary>
    List<Dictionary<string, string>> backpackPersistenceData;
    List<Dictionary<string, string>> equipmentPersistenceData;
    List<SkillData.IdEnum> unlockedSkillsIds;
    int deflectArrows;
    int quickDraw;
    int swimming;
    int lightfooted;
    int nimbleLegs;
    List<Dictionary<string, string>> worldMapPoints;
    GameState.STATE currentMapPoint;
    GameState.STATE nextMapPoint;
    int currentStarsGoal;
    int keys;
    /// <summary>
    /// Null until it is set or read. PopulateData gives an array with one entry per
    /// GameStateStatistic element, which is empty rather than null when the section has no
    /// children.
    /// </summary>
    GameStateStatistics[] playerStatistics;
    int playerMoneyLifetimeEarned;
    int playerMoneyLifetimeSpent;
    int playerRealMoneyLifetimeSpent;
    List<Dictionary<string, string>> playerStoragePersistenceData;
    /// <summary>
    /// DateTime.MinValue, which is also the field's default, stands for no recorded reward time.
    /// </summary>
    DateTime dailyRewardPreviousDateTime;
    int dailyRewardPreviousDay;
    string dailyRewardItemsToken;
    List<Dictionary<string, string>> spawnPositionData;
    List<Dictionary<string, string>> vendorsLevelData;
    float currentMasterVolumeValue;
    bool receivedFacebookReward;

    // Strings
    const string ROOT_DATA = "RootData";
    /// <summary>
    /// Each Root* name is a section element directly under ROOT_DATA, and the other names are child
    /// elements within a section. PopulateData matches these exact strings, so renaming one makes
    /// previously saved data miss that element and fall back to its default or leave the field
    /// untouched.
    /// </summary>
    const string ROOT_PERSISTENCE_MANAGER = "RootPersistenceManager";
    const string IS_DEFAULT_STATE_DATA = "isDefaultStateData";
    const string PERSISTENCE_STATE_DATA_VERSION = "persistenceStateDataVersion";
    const string ROOT_GAME_MANAGER = "RootGameManager";
    const string PLAYER_LAST_POSITION_X = "playerLastPositionX";
    const string PLAYER_LAST_POSITION_Y = "playerLastPositionY";
    const string PLAYER_LAST_POSITION_Z = "playerLastPositionZ";
    const string PLAYER_LAST_ORIENTATION_X = "playerLastOrientationX";
    const string PLAYER_LAST_ORIENTATION_Y = "playerLastOrientationY";
    const string PLAYER_LAST_ORIENTATION_Z = "playerLastOrientationZ";
    const string TOTAL_EXPERIENCE = "totalExperience";
    const string LEVEL = "level";
    const string MON = "mon";
    const string POWERPOINTS = "powerPoints";
    const string SKILLPOINTS = "skillPoints";
    const string MAX_KI = "maxKi";
    const string CURRENT_KI = "currentKi";

    const string ROOT_SPAWN_MANAGER = "RootSpawnManager";
    const string SPAWN_POSITION_DATA = "spawnPositionData";

    const string ROOT_ACTIVE_EVENTS = "RootActiveEvents";
    const string EVENT = "Event";

    const string ROOT_QUEST_BACKPACK = "RootQuestBackpack";

    const string ROOT_BACKPACK = "RootBackpack";

    const string ROOT_EQUIPMENT = "RootEquipment";

    const string ROOT_KIPOWERS = "RootKiPowers";
    const string ITEM = "Item";
    const string EQUIPED_KIPOWER = "EquipedKiPower";
    const string KIPOWER = "KiPower";

    const string ROOT_SKILLS = "RootSkills";
    const string UNLOCKED_SKILLS = "UnlockedSkills";
    const string DEFLECT_ARROWS = "DeflectArrows";
    const string QUICK_DRAW = "QuickDraw";
    const string SWIMMING = "Swimming";
    const string LIGHTFOOTED = "Lightfooted";
    const string NIMBLE_LEGS = "NimbleLegs";

    const string ROOT_WORLD_MAP = "RootWorldMap";
    const string CURRENT_MAP_POINT = "currentMapPoint";
    const string NEXT_MAP_POINT = "nextMapPoint";
    const string MAP_POINT = "MapPoint";
    const string CURRENT_STARS_GOAL = "currentStarsGoal";
    const string KEYS = "Keys";

    const string ROOT_STATISTICS = "RootStatistics";
    const string GAME_STATE_STATISTIC = "GameStateStatistic";
    const string GAME_STATE = "GameState";
    const string ENEMY_COUNT = "EnemyCount";
    const string HAZARD_COUNT = "HazardCount";
    const string DESTROY_COUNT = "DestroyCount";
    const string RESCUE_COUNT = "RescueCount";
    const string COLLECT_COUNT = "CollectCount";
    const string SECRET_COUNT = "SecretCount";
    const string LEVEL_COMPLETED_COUNT = "LevelCompletedCount";
    const string BOSS_COUNT = "BossCount";
    const string FLAWLESS_COUNT = "FlawlessCount";
    const string STEALTH_COUNT = "StealthCount";
    const string RANGED_COUNT = "RangedCount";
    const string MELEE_COUNT = "MeleeCount";
    const string STRIKE_COUNTER_COUNT = "StrikeCounter";

    const string ROOT_ANALYTICS = "RootAnalytics";
    const string PLAYER_MONEY_LIFETIME_EARNED = "playerMoneyLifetimeEarned";
    const string PLAYER_MONEY_LIFETIME_SPENT = "playerMoneyLifetimeSpent";
    const string PLAYER_REAL_MONEY_LIFETIME_SPENT = "playerRealMoneyLifetimeSpent";

    const string ROOT_PLAYER_STORAGE = "RootPlayerStorage";

    const string ROOT_ENGAGEMENT = "RootEngagement";
    const string DAILY_REWARD_PREVIOUS_DATE_TIME  = "DailyRewardPreviousDateTime";
    const string DAILY_REWARD_PREVIOUS_DAY = "DailyRewardPreviousDay";
    const string DAILY_REWARD_ITEMS_TOKEN = "DailyRewardItemsToken";

    const string ROOT_VENDORS = "RootVendors";
    const string VENDORS_LEVEL_DATA = "vendorsLevelData";

    const string ROOT_OPTIONS_MANAGER = "RootOptionsManager";
    const string CURRENT_MASTER_VOLUME_VALUE = "currentMasterVolume";

    const string ROOT_FACEBOOK_MANAGER = "RootFacebookManager";
    const string RECEIVED_FACEBOOK_REWARD = "receivedFacebookReward";

    /// <summary>
    /// Creates every list empty so that a fresh instance can be serialized at once and PopulateData
    /// can append into it.
    /// </summary>
    public PersistenceStateData()
    {
        activeEvents = new List<string>();
        spawnPositionData = new List<Dictionary<string, string>>();
        // 10 is only an initial capacity; the list grows past it.
        questItemsPersistenceData = new List<string>(10);
        playerKiPowersPersistenceData = new List<Dictionary<string, string>>();
        backpackPersistenceData = new List<Dictionary<string, string>>();
        equipmentPersistenceData = new List<Dictionary<string, string>>();
        // Four slots hold the enum's default value until assigned, and GenerateXmlData writes all
        // four even if none was ever set.
        equipedKiPowerIds = new KiPowers.KiPowerBase.IdEnum[4];
        unlockedSkillsIds = new List<SkillData.IdEnum>();
        worldMapPoints = new List<Dictionary<string, string>>();
        playerStoragePersistenceData = new List<Dictionary<string, string>>();
        vendorsLevelData = new List<Dictionary<string, string>>();
    }
    public bool IsDefaultStateData
    {
        get { return isDefaultStateData; }
        set { isDefaultStateData = value; }
    }

    public int PersistenceStateDataVersion
    {
        get { return persistenceStateDataVersion; }
        set { persistenceStateDataVersion = value; }
    }

    public Vector3 PlayerLastPosition
    {
        get { return playerLastPosition; }
        set { playerLastPosition = value; }
    }

    public Vector3 PlayerLastOrientation
    {
        get { return playerLastOrientation; }
        set { playerLastOrientation = value; }
    }

    public float TotalExperience
    {
        get { return totalExperience; }
        set { totalExperience = value; }
    }

    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    public int Mon
    {
        get { return mon; }
        set { mon = value; }
    }

    public int PowerPoints
    {
        get { return powerPoints; }
        set { powerPoints = value; }
    }

    public int SkillPoints
    {
        get { return skillPoints; }
        set { skillPoints = value; }
    }

    public float CurrentHealth
    {
        get { return currentHealth; }
        set { currentHealth = value; }
    }

    /// <summary>
    /// List properties hand out the stored list itself, so callers that add or remove entries
    /// change what will be saved. Assigning null makes GenerateXmlData throw when it iterates the
    /// list.
    /// </summary>
    public List<string> ActiveEvents
    {
        get { return activeEvents; }
        set { activeEvents = value; }
    }

    /// <summary>
    /// Assigning an array of another length changes how many EquipedKiPower elements are saved and
    /// read back.
    /// </summary>
    public KiPowers.KiPowerBase.IdEnum[] EquipedKiPowerIds
    {
        get { return equipedKiPowerIds; }
        set { equipedKiPowerIds = value; }
    }

    public List<Dictionary<string, string>> PlayerKiPowersPersistenceData
    {
        get { return playerKiPowersPersistenceData; }
        set { playerKiPowersPersistenceData = value; }
    }

    public List<Dictionary<string, string>> BackpackPersistenceData
    {
        get { return backpackPersistenceData; }
        set { backpackPersistenceData = value; }
    }

    public List<Dictionary<string, string>> EquipmentPersistenceData
    {
        get { return equipmentPersistenceData; }
        set { equipmentPersistenceData = value; }
    }

    public List<SkillData.IdEnum> UnlockedSkillsIds
    {
        get { return unlockedSkillsIds; }
        set { unlockedSkillsIds = value; }
    }

    public int DeflectArrows
    {
        get { return deflectArrows; }
        set { deflectArrows = value; }
    }

    public int QuickDraw
    {
        get { return quickDraw; }
        set { quickDraw = value; }
    }

    public int Swimming
    {
        get { return swimming; }
        set { swimming = value; }
    }

    public int Lightfooted
    {
        get { return lightfooted; }
        set { lightfooted = value; }
    }

    public int NimbleLegs
    {
        get { return nimbleLegs; }
        set { nimbleLegs = value; }
    }

    public List<Dictionary<string, string>> WorldMapPoints
    {
        get { return worldMapPoints; }
        set { worldMapPoints = value; }
    }

    public GameState.STATE CurrentMapPoint
    {
        get { return currentMapPoint; }
        set { currentMapPoint = value; }
    }

    public GameState.STATE NextMapPoint
    {
        get { return nextMapPoint; }
        set { nextMapPoint = value; }
    }

    public int CurrentStarsGoal
    {
        get { return currentStarsGoal; }
        set { currentStarsGoal = value; }
    }

    public int Keys
    {
        get { return keys; }
        set { keys = value; }
    }

    /// <summary>
    /// May be null; GenerateXmlData then still writes a RootStatistics section, just with no
    /// children.
    /// </summary>
    public GameStateStatistics[] PlayerStatistics
    {
        get { return playerStatistics; }
        set { playerStatistics = value; }
    }

    public int PlayerMoneyLifetimeEarned
    {
        get { return playerMoneyLifetimeEarned; }
        set { playerMoneyLifetimeEarned = value; }
    }

    public int PlayerMoneyLifetimeSpent
    {
        get { return playerMoneyLifetimeSpent; }
        set { playerMoneyLifetimeSpent = value; }
    }

    public int PlayerRealMoneyLifetimeSpent
    {
        get { return playerRealMoneyLifetimeSpent; }
        set { playerRealMoneyLifetimeSpent = value; }
    }

    public List<string> QuestItemsPersistenceData
    {
        get
        {
            return questItemsPersistenceData;
        }

        set
        {
            questItemsPersistenceData = value;
        }
    }

    public List<Dictionary<string, string>> PlayerStoragePersistenceData
    {
        get { return playerStoragePersistenceData; }
        set { playerStoragePersistenceData = value; }
    }

    public DateTime DailyRewardPreviousDateTime
    {
        get
        {
            return dailyRewardPreviousDateTime;
        }

        set
        {
            dailyRewardPreviousDateTime = value;
        }
    }

    public int DailyRewardPreviousDay
    {
        get
        {
            return dailyRewardPreviousDay;
        }

        set
        {
            dailyRewardPreviousDay = value;
        }
    }

    public string DailyRewardItemsToken
    {
        get
        {
            return dailyRewardItemsToken;
        }

        set
        {
            dailyRewardItemsToken = value;
        }
    }

    public List<Dictionary<string, string>> SpawnPositionData
    {
        get { return spawnPositionData; }
        set { spawnPositionData = value; }
    }

    public List<Dictionary<string, string>> VendorsLevelData
    {
        get { return vendorsLevelData; }
        set { vendorsLevelData = value; }
    }

    public float CurrentMasterVolumeValue
    {
        get { return currentMasterVolumeValue; }
        set { currentMasterVolumeValue = value; }
    }

    public bool ReceivedFacebookReward
    {
        get { return receivedFacebookReward; }
        set { receivedFacebookReward = value; }
    }

    /// <summary>
    /// Each list is cleared, trimmed and set to null in turn. The skill id list and the statistics
    /// array are not touched here.
    /// </summary>
    public void Dispose()
    {
        activeEvents.Clear();
        activeEvents.TrimExcess();
        activeEvents = null;

        spawnPositionData.ForEach(item => item = null);
        spawnPositionData.Clear();
        spawnPositionData.TrimExcess();
        spawnPositionData = null;

        playerKiPowersPersistenceData.ForEach(item => item = null);
        playerKiPowersPersistenceData.Clear();
        playerKiPowersPersistenceData.TrimExcess();
        playerKiPowersPersistenceData = null;

        // Only the reference is dropped; the array's contents are not changed.
        equipedKiPowerIds = null;

        questItemsPersistenceData.ForEach(element => element = null);
        questItemsPersistenceData.Clear();
        questItemsPersistenceData.TrimExcess();
        questItemsPersistenceData = null;

        backpackPersistenceData.ForEach(item => item = null);
        backpackPersistenceData.Clear();
        backpackPersistenceData.TrimExcess();
        backpackPersistenceData = null;

        equipmentPersistenceData.ForEach(item => item = null);
        equipmentPersistenceData.Clear();
        equipmentPersistenceData.TrimExcess();
        equipmentPersistenceData = null;

        worldMapPoints.ForEach(item => item = null);
        worldMapPoints.Clear();
        worldMapPoints.TrimExcess();
        worldMapPoints = null;

        playerStoragePersistenceData.ForEach(item => item = null);
        playerStoragePersistenceData.Clear();
        playerStoragePersistenceData.TrimExcess();
        playerStoragePersistenceData = null;

        vendorsLevelData.ForEach(item => item = null);
        vendorsLevelData.Clear();
        vendorsLevelData.TrimExcess();
        vendorsLevelData = null;
    }

    /// <summary>
    /// Builds a new tree on each call from the current field values; values become element text, so
    /// later field changes do not alter a tree already returned. Sections are created in one order
    /// and attached to RootData in another. PopulateData finds sections by name, so this order does
    /// not matter when reading.
    /// </summary>
    public XElement GenerateXmlData()
    {
        XElement root_persistenceManager = new XElement(ROOT_PERSISTENCE_MANAGER);

        // Convert.ToString of a bool gives "True" or "False".
        root_persistenceManager.Add(new XElement(IS_DEFAULT_STATE_DATA, Convert.ToString(isDefaultStateData)));

        root_persistenceManager.Add(new XElement(PERSISTENCE_STATE_DATA_VERSION, persistenceStateDataVersion));

        XElement root_gameManager = new XElement(ROOT_GAME_MANAGER);

        // Floats are written with the invariant culture, so the decimal separator is a period. For
        // example, 1.5 stays "1.5" rather than "1,5" under a comma-decimal locale.
        root_gameManager.Add(new XElement(PLAYER_LAST_POSITION_X, Convert.ToString(playerLastPosition.x, CultureInfo.InvariantCulture)));

        root_gameManager.Add(new XElement(PLAYER_LAST_POSITION_Y, Convert.ToString(playerLastPosition.y, CultureInfo.InvariantCulture)));

        root_gameManager.Add(new XElement(PLAYER_LAST_POSITION_Z, Convert.ToString(playerLastPosition.z, CultureInfo.InvariantCulture)));

        root_gameManager.Add(new XElement(PLAYER_LAST_ORIENTATION_X, Convert.ToString(playerLastOrientation.x, CultureInfo.InvariantCulture)));

        root_gameManager.Add(new XElement(PLAYER_LAST_ORIENTATION_Y, Convert.ToString(playerLastOrientation.y, CultureInfo.InvariantCulture)));

        root_gameManager.Add(new XElement(PLAYER_LAST_ORIENTATION_Z, Convert.ToString(playerLastOrientation.z, CultureInfo.InvariantCulture)));

        root_gameManager.Add(new XElement(TOTAL_EXPERIENCE, Convert.ToString(totalExperience, CultureInfo.InvariantCulture)));

        root_gameManager.Add(new XElement(LEVEL, Convert.ToString(level)));

        root_gameManager.Add(new XElement(MON, Convert.ToString(mon)));

        root_gameManager.Add(new XElement(POWERPOINTS, Convert.ToString(powerPoints)));

        root_gameManager.Add(new XElement(SKILLPOINTS, Convert.ToString(skillPoints)));

        // Current health is stored under the CURRENT_KI element name, and PopulateData reads it
        // back from that same name.
        root_gameManager.Add(new XElement(CURRENT_KI, Convert.ToString(currentHealth, CultureInfo.InvariantCulture)));

        XElement root_optionsManager = new XElement(ROOT_OPTIONS_MANAGER);

        root_optionsManager.Add(new XElement(CURRENT_MASTER_VOLUME_VALUE, Convert.ToString(currentMasterVolumeValue, CultureInfo.InvariantCulture)));

        XElement rootSpawnManager = new XElement(ROOT_SPAWN_MANAGER);

        // Writes one SPAWN_POSITION_DATA element per dictionary, with children named after the
        // dictionary keys (see GenerateXElementFromDictionary).
        spawnPositionData.ForEach(dictionary => rootSpawnManager.Add(
                GenerateXElementFromDictionary(dictionary, SPAWN_POSITION_DATA)));

        XElement rootActiveEvent = new XElement(ROOT_ACTIVE_EVENTS);

        activeEvents.ForEach(item => rootActiveEvent.Add(new XElement(EVENT, item)));

        XElement rootKiPowers = new XElement(ROOT_KIPOWERS);

        playerKiPowersPersistenceData.ForEach(dictionary => rootKiPowers.Add(
                GenerateXElementFromDictionary(dictionary, KIPOWER)));

        // Every slot of the array is written, including slots left at the enum's default. The
        // count read back therefore equals the array length that was saved.
        Array.ForEach(equipedKiPowerIds, element => rootKiPowers.Add(new XElement(EQUIPED_KIPOWER,
                            EnumUtils.ParseToString(element))));

        XElement rootQuestBackpack = new XElement(ROOT_QUEST_BACKPACK);

        questItemsPersistenceData.ForEach(element => rootQuestBackpack.Add(new XElement(ITEM, element)));
            
        XElement rootBackpack = new XElement(ROOT_BACKPACK);

        // Null backpack slots come out as empty Item elements. PopulateData turns these back into
        // null because they have no Id child, which keeps slot positions across a save and load.
        backpackPersistenceData.ForEach(dictionary => rootBackpack.Add(
                GenerateXElementFromDictionary(dictionary, ITEM)));

        XElement rootEquipment = new XElement(ROOT_EQUIPMENT);

        equipmentPersistenceData.ForEach(dictionary => rootEquipment.Add(
                GenerateXElementFromDictionary(dictionary, ITEM)));

        XElement rootSkills = new XElement(ROOT_SKILLS);

        foreach (SkillData.IdEnum id in unlockedSkillsIds)
        {
            rootSkills.Add(new XElement(UNLOCKED_SKILLS, EnumUtils.ParseToString(id)));
        }

        // The five skill counters sit beside the UnlockedSkills elements in the same section and
        // are told apart only by element name.
        rootSkills.Add(new XElement(QUICK_DRAW, quickDraw));

        rootSkills.Add(new XElement(DEFLECT_ARROWS, deflectArrows));

        rootSkills.Add(new XElement(SWIMMING, swimming));

        rootSkills.Add(new XElement(LIGHTFOOTED, lightfooted));

        rootSkills.Add(new XElement(NIMBLE_LEGS, nimbleLegs));

        XElement rootWorldMap = new XElement(ROOT_WORLD_MAP);

        rootWorldMap.Add(new XElement(CURRENT_MAP_POINT,
                        EnumUtils.ParseToString(currentMapPoint)));

        rootWorldMap.Add(new XElement(NEXT_MAP_POINT,
                EnumUtils.ParseToString(nextMapPoint)));

        rootWorldMap.Add(new XElement(CURRENT_STARS_GOAL, currentStarsGoal));

        rootWorldMap.Add(new XElement(KEYS, keys));

        worldMapPoints.ForEach(dictionary => rootWorldMap.Add(
            GenerateXElementFromDictionary(dictionary, MAP_POINT)));

        XElement rootStatistics = new XElement(ROOT_STATISTICS);

        // With null statistics the section is still attached, just with no children.
        if (playerStatistics != null)
        {
            for (int i = 0; i < playerStatistics.Length; i++)
            {
                XElement gameStateStatisticsElement = new XElement(GAME_STATE_STATISTIC);

                gameStateStatisticsElement.Add(new XElement(GAME_STATE, EnumUtils.ParseToString(playerStatistics[i].GameState)));

                gameStateStatisticsElement.Add(new XElement(ENEMY_COUNT, playerStatistics[i].EnemyStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(HAZARD_COUNT, playerStatistics[i].HazardStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(SECRET_COUNT, playerStatistics[i].SecretStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(LEVEL_COMPLETED_COUNT, playerStatistics[i].LevelCompletedStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(BOSS_COUNT, playerStatistics[i].BossStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(DESTROY_COUNT, playerStatistics[i].DestroyStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(RESCUE_COUNT, playerStatistics[i].RescueStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(COLLECT_COUNT, playerStatistics[i].CollectStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(FLAWLESS_COUNT, playerStatistics[i].FlawlessStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(STEALTH_COUNT, playerStatistics[i].StealthStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(RANGED_COUNT, playerStatistics[i].RangedStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(MELEE_COUNT, playerStatistics[i].MeleeStatistic.Count));

                gameStateStatisticsElement.Add(new XElement(STRIKE_COUNTER_COUNT, playerStatistics[i].StrikeCounterStatistic.Count));

                rootStatistics.Add(gameStateStatisticsElement);
            }
        }

        var rootAnalytics = new XElement(ROOT_ANALYTICS);

        rootAnalytics.Add(new XElement(PLAYER_MONEY_LIFETIME_EARNED, Convert.ToString(PlayerMoneyLifetimeEarned)));

        rootAnalytics.Add(new XElement(PLAYER_MONEY_LIFETIME_SPENT, Convert.ToString(PlayerMoneyLifetimeSpent)));

        rootAnalytics.Add(new XElement(PLAYER_REAL_MONEY_LIFETIME_SPENT, Convert.ToString(PlayerRealMoneyLifetimeSpent)));

        XElement rootPlayerStorage = new XElement(ROOT_PLAYER_STORAGE);

        playerStoragePersistenceData.ForEach(dictionary => rootPlayerStorage.Add(
                GenerateXElementFromDictionary(dictionary, ITEM)));

        var rootEngagement = new XElement(ROOT_ENGAGEMENT);

        // The invariant culture's general pattern is used, so DateTime.MinValue is written as
        // "01/01/0001 00:00:00". That text is not empty and parses back to MinValue. The value's
        // Kind is not part of the text.
        rootEngagement.Add(new XElement(DAILY_REWARD_PREVIOUS_DATE_TIME, dailyRewardPreviousDateTime.ToString(CultureInfo.InvariantCulture)));

        rootEngagement.Add(new XElement(DAILY_REWARD_PREVIOUS_DAY, dailyRewardPreviousDay));

        rootEngagement.Add(new XElement(DAILY_REWARD_ITEMS_TOKEN, dailyRewardItemsToken));

        XElement rootVendors = new XElement(ROOT_VENDORS);

        vendorsLevelData.ForEach(dictionary => rootVendors.Add(
                GenerateXElementFromDictionary(dictionary, VENDORS_LEVEL_DATA)));

        var rootFacebookManager = new XElement(ROOT_FACEBOOK_MANAGER);

        rootFacebookManager.Add(new XElement(RECEIVED_FACEBOOK_REWARD, receivedFacebookReward.ToString()));

        // The options section, built second, is attached near the end. Only the names matter to
        // PopulateData, not this order.
        return new XElement(ROOT_DATA, root_persistenceManager, root_gameManager,
            rootSpawnManager, rootActiveEvent, rootKiPowers,
            rootQuestBackpack, rootBackpack, rootEquipment, rootSkills,
            rootWorldMap, rootStatistics, rootAnalytics, rootPlayerStorage,
            rootEngagement, rootVendors, root_optionsManager, rootFacebookManager);
    }

    /// <summary>
    /// Expects the RootData element, or any node whose children are the Root* sections, and a
    /// freshly constructed instance. List sections append to the existing lists, so reading twice
    /// into one object duplicates their entries. A missing section leaves its fields untouched,
    /// which on a fresh instance means the constructor's empty lists and zero values.
    /// </summary>
    public void PopulateData(XmlNode node)
    {
        // SelectSingleNode returns null when the section is absent. Most lookups below either go
        // through SafeGetDataFromNode, which tolerates a null parent, or sit behind a null check.
        XmlNode rootPersistenceManagerNode = node.SelectSingleNode(ROOT_PERSISTENCE_MANAGER);

        // This reads through XmlUtils directly rather than SafeGetDataFromNode, so no explicit
        // default is given and a missing section or element is left to XmlUtils.
        isDefaultStateData = XmlUtils.SafeSelectSingleNode<bool>(rootPersistenceManagerNode, IS_DEFAULT_STATE_DATA);
        persistenceStateDataVersion = SafeGetDataFromNode(rootPersistenceManagerNode, PERSISTENCE_STATE_DATA_VERSION, 0);

        XmlNode rootGameManagerNode = node.SelectSingleNode(ROOT_GAME_MANAGER);

        // Each axis defaults to 0 on its own. A save with only the X and Y elements present gives
        // (x, y, 0).
        playerLastPosition = new Vector3(
            SafeGetDataFromNode(rootGameManagerNode, PLAYER_LAST_POSITION_X, 0f),
            SafeGetDataFromNode(rootGameManagerNode, PLAYER_LAST_POSITION_Y, 0f),
            SafeGetDataFromNode(rootGameManagerNode, PLAYER_LAST_POSITION_Z, 0f));

        playerLastOrientation = new Vector3(
            SafeGetDataFromNode(rootGameManagerNode, PLAYER_LAST_ORIENTATION_X, 0f),
            SafeGetDataFromNode(rootGameManagerNode, PLAYER_LAST_ORIENTATION_Y, 0f),
            SafeGetDataFromNode(rootGameManagerNode, PLAYER_LAST_ORIENTATION_Z, 0f));

        totalExperience = SafeGetDataFromNode(rootGameManagerNode, TOTAL_EXPERIENCE, 0f);

        level = SafeGetDataFromNode(rootGameManagerNode, LEVEL, 0);

        // A missing Mon element yields 3500, not 0, so data without this element starts with that
        // amount.
        mon = SafeGetDataFromNode(rootGameManagerNode, MON, 3500);

        powerPoints = SafeGetDataFromNode(rootGameManagerNode, POWERPOINTS, 0);

        skillPoints = SafeGetDataFromNode(rootGameManagerNode, SKILLPOINTS, 0);

        // Missing health defaults to 100. The value comes from the CURRENT_KI element name that
        // GenerateXmlData uses.
        currentHealth = SafeGetDataFromNode(rootGameManagerNode, CURRENT_KI, 100f);

        XmlNode rootOptionsManagerNode = node.SelectSingleNode(ROOT_OPTIONS_MANAGER);

        // Missing volume defaults to 0.5.
        currentMasterVolumeValue = SafeGetDataFromNode(rootOptionsManagerNode, CURRENT_MASTER_VOLUME_VALUE, 0.5f);

        XmlNode rootSpawnmanagerNode = node.SelectSingleNode(ROOT_SPAWN_MANAGER);

        // Each spawn element becomes one name-to-value dictionary, appended in document order.
        if (rootSpawnmanagerNode != null)
        {
            XmlNodeList xmlNodeList = rootSpawnmanagerNode.SelectNodes(SPAWN_POSITION_DATA);

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                spawnPositionData.Add(XmlUtils.GenerateNameAndValueDictionary(xmlNodeList[i]));
            }
        }

        XmlNode rootActiveEventNode = node.SelectSingleNode(ROOT_ACTIVE_EVENTS);

        if (rootActiveEventNode != null)
        {
            XmlNodeList xmlNodeList = rootActiveEventNode.SelectNodes(EVENT);

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                activeEvents.Add(xmlNodeList[i].InnerText);
            }
        }

        XmlNode rootKiPowersNode = node.SelectSingleNode(ROOT_KIPOWERS);

        if (rootKiPowersNode != null)
        {
            var playerKiPowerPersistenceNodeList = rootKiPowersNode.SelectNodes(KIPOWER);

            for (int i = 0; i < playerKiPowerPersistenceNodeList.Count; i++)
            {
                playerKiPowersPersistenceData.Add(
                    XmlUtils.GenerateNameAndValueDictionary(playerKiPowerPersistenceNodeList[i]));
            }

            var equipedKiPowersNodeList = rootKiPowersNode.SelectNodes(EQUIPED_KIPOWER);

            // Replaces the array with one sized to the elements found. Three EquipedKiPower
            // elements give a length-3 array rather than the constructor's four slots. If the
            // RootKiPowers section is absent, the four default slots remain.
            equipedKiPowerIds = new KiPowers.KiPowerBase.IdEnum[equipedKiPowersNodeList.Count];

            for (int i = 0; i < equipedKiPowersNodeList.Count; i++)
            {
                equipedKiPowerIds[i] = EnumUtils.ParseEnum<KiPowers.KiPowerBase.IdEnum>(
                    equipedKiPowersNodeList[i].InnerText);
            }
        }

        XmlNode rootQuestBackPackNode = node.SelectSingleNode(ROOT_QUEST_BACKPACK);

        if (rootQuestBackPackNode != null)
        {
            var xmlNodeList = rootQuestBackPackNode.SelectNodes(ITEM);

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                questItemsPersistenceData.Add(xmlNodeList[i].InnerText);
            }
        }

        XmlNode rootBackpackNode = node.SelectSingleNode(ROOT_BACKPACK);

        if (rootBackpackNode != null)
        {
            var backpackNodeList = rootBackpackNode.SelectNodes(ITEM);

            for (int i = 0; i < backpackNodeList.Count; i++)
            {
                // An Item without an Id child is stored as null, so an empty slot written as an
                // empty Item element keeps its place. For example, Items [A, empty, B] load as
                // [dictionary, null, dictionary].
                backpackPersistenceData.Add((backpackNodeList[i].SelectSingleNode("Id") == null) ? null : XmlUtils.GenerateNameAndValueDictionary(backpackNodeList[i]));
            }
        }

        XmlNode rootEquipmentNode = node.SelectSingleNode(ROOT_EQUIPMENT);

        if (rootEquipmentNode != null)
        {
            var equipmentNodeList = rootEquipmentNode.SelectNodes(ITEM);

            for (int i = 0; i < equipmentNodeList.Count; i++)
            {
                equipmentPersistenceData.Add((equipmentNodeList[i].SelectSingleNode("Id") == null) ? null : XmlUtils.GenerateNameAndValueDictionary(equipmentNodeList[i]));
            }
        }

        XmlNode rootSkillsNode = node.SelectSingleNode(ROOT_SKILLS);

        if (rootSkillsNode != null)
        {
            var unlockedSkillsNodeList = rootSkillsNode.SelectNodes(UNLOCKED_SKILLS);

            // Unlike the other lists, the skill ids replace the existing list instead of appending
            // to it, but only when the RootSkills section exists.
            unlockedSkillsIds = new List<SkillData.IdEnum>();

            for (int i = 0; i < unlockedSkillsNodeList.Count; i++)
            {
                unlockedSkillsIds.Add(
                    EnumUtils.ParseEnum<SkillData.IdEnum>(unlockedSkillsNodeList[i].InnerText));
            }

            // These counters are read only inside this block, so without a RootSkills section they
            // keep their current values, which is 0 on a fresh instance.
            quickDraw = SafeGetDataFromNode(rootSkillsNode, QUICK_DRAW, 0);

            deflectArrows = SafeGetDataFromNode(rootSkillsNode, DEFLECT_ARROWS, 0);

            swimming = SafeGetDataFromNode(rootSkillsNode, SWIMMING, 0);

            lightfooted = SafeGetDataFromNode(rootSkillsNode, LIGHTFOOTED, 0);

            nimbleLegs = SafeGetDataFromNode(rootSkillsNode, NIMBLE_LEGS, 0);
        }

        XmlNode rootWorldMapNode = node.SelectSingleNode(ROOT_WORLD_MAP);

        // Missing map points default to Level_A_AkoCastle for both the current and the next point.
        currentMapPoint = SafeGetDataFromNode(rootWorldMapNode, CURRENT_MAP_POINT,
            GameState.STATE.Level_A_AkoCastle);

        nextMapPoint = SafeGetDataFromNode(rootWorldMapNode, NEXT_MAP_POINT,
            GameState.STATE.Level_A_AkoCastle);

        currentStarsGoal = SafeGetDataFromNode(rootWorldMapNode, CURRENT_STARS_GOAL, 0);

        keys = SafeGetDataFromNode(rootWorldMapNode, KEYS, 0);

        // The scalar reads above tolerate a missing section, but this loop needs the guard because
        // SelectNodes is called on the node itself.
        if (rootWorldMapNode != null)
        {
            var xmlNodeList = rootWorldMapNode.SelectNodes(MAP_POINT);

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                worldMapPoints.Add(XmlUtils.GenerateNameAndValueDictionary(xmlNodeList[i]));
            }
        }

        var rootStatisticsNode = node.SelectSingleNode(ROOT_STATISTICS);

        if(rootStatisticsNode != null)
        {
            var xmlNodeList = rootStatisticsNode.SelectNodes(GAME_STATE_STATISTIC);

            // A present section with no GameStateStatistic children gives an empty array, not
            // null. An absent section leaves the field as it was.
            playerStatistics = new GameStateStatistics[xmlNodeList.Count];

            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                var gameStateStatistic = new GameStateStatistics();

                // These reads also go straight to XmlUtils with no explicit default. Each count is
                // matched by element name, so the order the counts were written in need not match
                // this read order.
                gameStateStatistic.GameState = XmlUtils.SafeSelectSingleNode<GameState.STATE>(xmlNodeList[i], GAME_STATE);

                gameStateStatistic.EnemyStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], ENEMY_COUNT);

                gameStateStatistic.HazardStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], HAZARD_COUNT);

                gameStateStatistic.DestroyStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], DESTROY_COUNT);

                gameStateStatistic.RescueStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], RESCUE_COUNT);

                gameStateStatistic.CollectStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], COLLECT_COUNT);

                gameStateStatistic.SecretStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], SECRET_COUNT);

                gameStateStatistic.LevelCompletedStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], LEVEL_COMPLETED_COUNT);

                gameStateStatistic.BossStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], BOSS_COUNT);

                gameStateStatistic.FlawlessStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], FLAWLESS_COUNT);

                gameStateStatistic.StealthStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], STEALTH_COUNT);

                gameStateStatistic.RangedStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], RANGED_COUNT);

                gameStateStatistic.MeleeStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], MELEE_COUNT);

                gameStateStatistic.StrikeCounterStatistic.Count = XmlUtils.SafeSelectSingleNode<int>(xmlNodeList[i], STRIKE_COUNTER_COUNT);

                playerStatistics[i] = gameStateStatistic;
            }
        }

        // Each lifetime total defaults to 0 when absent. These assignments go through the
        // properties, which store straight into the fields.
        var rootAnalytics = node.SelectSingleNode(ROOT_ANALYTICS);

        PlayerMoneyLifetimeEarned = SafeGetDataFromNode(rootAnalytics,
            PLAYER_MONEY_LIFETIME_EARNED, 0);

        PlayerMoneyLifetimeSpent = SafeGetDataFromNode(rootAnalytics,
            PLAYER_MONEY_LIFETIME_SPENT, 0);

        PlayerRealMoneyLifetimeSpent = SafeGetDataFromNode(rootAnalytics,
            PLAYER_REAL_MONEY_LIFETIME_SPENT, 0);

        var rootPlayerStorage = node.SelectSingleNode(ROOT_PLAYER_STORAGE);

        if (rootPlayerStorage != null)
        {
            var playerStorageNodeList =
                rootPlayerStorage.SelectNodes(ITEM);

            for (int i = 0; i < playerStorageNodeList.Count; i++)
            {
                // Storage uses the same rule as the backpack: an Item without an Id child becomes
                // a null slot.
                playerStoragePersistenceData.Add((playerStorageNodeList[i].SelectSingleNode("Id") == null) ? null : XmlUtils.GenerateNameAndValueDictionary(playerStorageNodeList[i]));
            }
        }

        var rootEngagement = node.SelectSingleNode(ROOT_ENGAGEMENT);

        // The timestamp is read as text first, so an absent or empty element can be mapped to
        // DateTime.MinValue before any parsing.
        var tempDateTime = SafeGetDataFromNode(rootEngagement,
            DAILY_REWARD_PREVIOUS_DATE_TIME, string.Empty);

        if (string.IsNullOrEmpty(tempDateTime))
        {
            dailyRewardPreviousDateTime = DateTime.MinValue;
        }
        else
        {
            // Parsed with the invariant culture to match how GenerateXmlData wrote it, and the
            // result has an unspecified Kind. Text that is not a valid date makes DateTime.Parse
            // throw a FormatException, which is not caught here.
            dailyRewardPreviousDateTime = DateTime.Parse(tempDateTime, CultureInfo.InvariantCulture);
        }

        // -1 when the element is absent.
        dailyRewardPreviousDay = SafeGetDataFromNode(rootEngagement,
            DAILY_REWARD_PREVIOUS_DAY, -1);

        // An absent token becomes the empty string rather than null.
        dailyRewardItemsToken = SafeGetDataFromNode(rootEngagement,
            DAILY_REWARD_ITEMS_TOKEN, string.Empty);

        var rootVendors = node.SelectSingleNode(ROOT_VENDORS);

        if (rootVendors != null)
        {
            var vendorsLevelDataNodeList = rootVendors.SelectNodes(VENDORS_LEVEL_DATA);

            for (int i = 0; i < vendorsLevelDataNodeList.Count; i++)
            {
                vendorsLevelData.Add(XmlUtils.GenerateNameAndValueDictionary(vendorsLevelDataNodeList[i]));
            }
        }

        var rootFacebookManager = node.SelectSingleNode(ROOT_FACEBOOK_MANAGER);

        // The reward flag is read only when its section exists. Otherwise it keeps its current
        // value, which is false on a fresh instance.
        if (rootFacebookManager != null)
        {
            receivedFacebookReward = SafeGetDataFromNode(rootFacebookManager, RECEIVED_FACEBOOK_REWARD, false);
        }
    }

    /// <summary>
    /// Returns defaultValue when either the parent section or the named child is absent, and
    /// otherwise leaves converting the child's text to XmlUtils.SafeSelectSingleNode. The default
    /// covers only missing elements; a present but empty or malformed element is whatever XmlUtils
    /// makes of it. For example, with no Mon element under RootGameManager the call returns 3500.
    /// </summary>
    static T SafeGetDataFromNode<T>(XmlNode parentNode, string nodeName, T defaultValue)
    {
        if (parentNode != null)
        {
            if (parentNode.SelectSingleNode(nodeName) != null)
            {
                return XmlUtils.SafeSelectSingleNode<T>(parentNode, nodeName);
            }
            else
            {
                return defaultValue;
            }
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Builds one element named elementName with one child per dictionary pair: the key is the
    /// child's name and the value is its text. Keys must therefore be valid XML names, or the XName
    /// conversion throws.
    /// </summary>
    public static XElement GenerateXElementFromDictionary(Dictionary<string, string> dictionary,
        string elementName)
    {
        var itemElement = new XElement(elementName);

        // A null dictionary produces an empty element, which is how empty inventory slots are
        // written.
        if (dictionary != null)
        {
            foreach (var child in dictionary)
            {
                itemElement.Add(new XElement(child.Key, child.Value));
            }
        }

        return itemElement;
    }

    /// <summary>
    /// Copies by serializing source to XML text and reading that text into a new instance. The copy
    /// shares no lists or dictionaries with the source and holds exactly what survives the text
    /// round-trip. It relies on GenerateXmlData and PopulateData using the same element names; a
    /// field written under one name and read under another would not carry over.
    /// </summary>
    public static PersistenceStateData DeepCopy(PersistenceStateData source )
    {
        XmlDocument xmlDocument = new XmlDocument();

        var xmlString = source.GenerateXmlData().ToString();

        xmlDocument.LoadXml(xmlString);

        var newCopy = new PersistenceStateData();
        // SelectSingleNode on the document finds the RootData document element, whose children are
        // the sections PopulateData looks for.
        newCopy.PopulateData(xmlDocument.SelectSingleNode(ROOT_DATA));

        return newCopy;
    }

    /// <summary>
    /// Searches the backpack first and the equipment only when the backpack has no match. Returns
    /// the first entry whose Id equals requiredItemId, or null if neither list has one. The
    /// returned dictionary is the stored one, so changing it changes the saved data.
    /// </summary>
    public static Dictionary<string, string> GetItemFromInventoryPersistenceData(
        PersistenceStateData targetPersistenceData, string requiredItemId)
    {
        // Null slots are skipped, but a non-null entry without an "Id" key makes the indexer throw
        // KeyNotFoundException.
        Func<Dictionary<string, string>, bool> searchCriteria =
            element => element != null && element["Id"] == requiredItemId;

        Dictionary<string, string> foundItem = null;

        foundItem = targetPersistenceData.BackpackPersistenceData.FirstOrDefault(searchCriteria);

        if (foundItem == null)
        {
            foundItem = targetPersistenceData.EquipmentPersistenceData.FirstOrDefault(searchCriteria);
        }

        if (foundItem == null)
        {
            foundItem = null;
        }

        return foundItem;
    }

    /// <summary>
    /// This assumes that all items in bag are properly set
    /// </summary>
    public static void RemoveItemFromInventoryPersitenceData(PersistenceStateData targetPersistenceData, string itemId)
    {
        // Blanks at most one matching entry in the backpack and, separately, at most one in the
        // equipment, so an Id present in both lists is cleared in both. Entries are set to null
        // rather than removed, which keeps the other slots at their indices and matches how empty
        // slots are saved.
        for (int i = 0; i < targetPersistenceData.BackpackPersistenceData.Count; i++)
        {
            if (targetPersistenceData.BackpackPersistenceData[i] != null &&
                targetPersistenceData.BackpackPersistenceData[i]["Id"] == itemId)
            {
                targetPersistenceData.BackpackPersistenceData[i] = null;

                break;
            }
        }

        for (int i = 0; i < targetPersistenceData.EquipmentPersistenceData.Count; i++)
        {
            if (targetPersistenceData.EquipmentPersistenceData[i] != null &&
                targetPersistenceData.EquipmentPersistenceData[i]["Id"] == itemId)
            {
                targetPersistenceData.EquipmentPersistenceData[i] = null;

                break;
            }
        }
    }
}
