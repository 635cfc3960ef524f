/*
 * Keeps the world map's progress: every child MapPointDomain keyed by its game state, the current
 * and next points, the key count, and the stars goal that earns the next key. Awake builds the
 * dictionary, and Start hooks the persistence events so that StateDataLoaded fills this state from
 * a save and WillSaveStateData writes it back. CompleteLevel updates the state as levels finish.
 * ShowWorldMap builds the map window from it, and clicks on points go through OnMapPointClick to
 * the detail, unlock or blocked windows. A fast travel saves before the new level loads, and the
 * static showWorldMapOnLoad flag carries a request to open the map across a scene load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui;
using UnityEngine;

public class WorldMapManager : MonoBehaviour
{
    /// <summary>
    /// One line of a map point's dialogue, stored on the point and handed as an array to the
    /// window's ConfigureDialogue; side is passed on as an int that is not range-checked here.
    /// </summary>
    [Serializable]
    public struct DialogLineStruct
    {
        public string ownerName;
        public string ownerSpriteName;
        public string text;
        public int side;
    }

    /// <summary>
    /// Stars one map point can add; it is both the step between key goals and the floor a loaded
    /// goal is raised to.
    /// </summary>
    private const int STARS_PER_MAP_POINT = 3;

    private static WorldMapManager instance;
    /// <summary>
    /// Static so it survives the scene load that LoadWorldMapScene starts; StateDataLoadFinish
    /// reads it and clears it once the loaded state is the world map level.
    /// </summary>
    private static bool showWorldMapOnLoad;

    /// <summary>
    /// The level the map opens in after LoadWorldMapScene; the map opens on load only when
    /// GameState.state equals it.
    /// </summary>
    [SerializeField] private GameState.STATE worldMapGameState = GameState.STATE.Level_A_AkoCastle;

    private Dictionary<GameState.STATE, MapPointDomain> mapPoints;
    private GameState.STATE currentMapPoint;
    private GameState.STATE nextMapPoint;
    private GameState.STATE selectedMapPoint;
    private int keys;
    /// <summary>
    /// Star total at which the next key is granted; RefreshWorldMap passes this value minus
    /// STARS_PER_MAP_POINT to UpdateHud as the lower end.
    /// </summary>
    private int starsGoal = STARS_PER_MAP_POINT;
    private UIWorldMapWindow uiWorldMapWindow;

    public static WorldMapManager Instance
    {
        get { return instance; }
    }

    public Dictionary<GameState.STATE, MapPointDomain> MapPoints
    {
        get { return mapPoints; }
    }

    private void Awake()
    {
        // Only the first instance registers itself and collects points; a later one only logs and
        // keeps mapPoints null, and it skips every event hookup because Start and OnDestroy check
        // instance == this.
        if (instance == null)
        {
            instance = this;
            mapPoints = new Dictionary<GameState.STATE, MapPointDomain>();

            // The true argument includes inactive children. Each point starts Locked if it needs
            // keys and Closed otherwise, before any save is applied; two points with the same
            // GameState make Add throw.
            foreach (MapPointDomain mapPoint in GetComponentsInChildren<MapPointDomain>(true))
            {
                mapPoint.MapPointStatePropertie = mapPoint.NeedKeysToUnlock ? MapPointDomain.MapPointState.Locked : MapPointDomain.MapPointState.Closed;
                mapPoints.Add(mapPoint.GameState, mapPoint);
            }
        }
        else
        {
            Debug.LogWarning("[WorldMapManager] WorldMapManager has multiple instances and it should have only one.", this);
        }
    }

    // Listens to the save from Start, as the kept Facebook manager made before it does, so a load's reward is paid before the map reads the money.
    private void Start()
    {
        if (instance == this)
        {
            PersistenceManager.Instance.OnStateDataLoaded += StateDataLoaded;
            PersistenceManager.Instance.OnStateDataLoadFinish += StateDataLoadFinish;
            PersistenceManager.Instance.OnWillSaveStateData += WillSaveStateData;
        }
    }

    // Kept through every load: each level's HUD world map button opens the map.
    private void OnLevelWasLoaded(int level)
    {
        // Checking instance == this makes only the registered manager answer the HUD button.
        if (instance == this && HudManager.Instance != null)
        {
            HudManager.Instance.OnWorldMapButtonClick += ShowWorldMap;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            // Cleared first so that a later instance's Awake can register; the null checks below
            // cover managers that are already gone.
            instance = null;

            if (PersistenceManager.Instance != null)
            {
                PersistenceManager.Instance.OnStateDataLoaded -= StateDataLoaded;
                PersistenceManager.Instance.OnStateDataLoadFinish -= StateDataLoadFinish;
                PersistenceManager.Instance.OnWillSaveStateData -= WillSaveStateData;
            }

            if (HudManager.Instance != null)
            {
                HudManager.Instance.OnWorldMapButtonClick -= ShowWorldMap;
            }
        }
    }

    #region Persistence

    /// <summary>
    /// Copies saved progress over the defaults set in Awake. Each saved point is a string
    /// dictionary whose "gameState" entry selects the point, and entries that name no known point
    /// are skipped.
    /// </summary>
    private void StateDataLoaded(PersistenceStateData data)
    {
        currentMapPoint = data.CurrentMapPoint;
        nextMapPoint = data.NextMapPoint;
        keys = data.Keys;
        // A saved goal below one map point's stars is raised to it, e.g. a save holding 0 gives a
        // goal of 3, so the key loop in CompleteLevel cannot fire at zero stars.
        starsGoal = Math.Max(data.CurrentStarsGoal, STARS_PER_MAP_POINT);

        foreach (Dictionary<string, string> mapPointData in data.WorldMapPoints)
        {
            MapPointDomain mapPoint;
            if (mapPoints.TryGetValue(DictionaryUtils.SafeCastSelectValue<GameState.STATE, string>(mapPointData, "gameState"), out mapPoint))
            {
                mapPoint.PopulatePersistenceData(mapPointData);
            }
        }

        // When the loaded scene's state is itself a map point, the player is placed there and the
        // saved current point is overridden.
        if (mapPoints.ContainsKey(GameState.state))
        {
            currentMapPoint = GameState.state;
        }
    }

    /// <summary>
    /// Runs after the whole load, so the window sees the loaded points and keys; the flag is
    /// cleared before ShowWorldMap so the map opens only once.
    /// </summary>
    private void StateDataLoadFinish()
    {
        if (showWorldMapOnLoad && GameState.state == worldMapGameState)
        {
            showWorldMapOnLoad = false;
            ShowWorldMap();
        }
    }

    private void WillSaveStateData(PersistenceStateData data)
    {
        data.CurrentMapPoint = currentMapPoint;
        data.NextMapPoint = nextMapPoint;
        data.Keys = keys;
        data.CurrentStarsGoal = starsGoal;
        // Every point is written, untouched ones included, each through its own
        // GeneratePersistenceData.
        data.WorldMapPoints = mapPoints.Values.Select(mapPoint => mapPoint.GeneratePersistenceData()).ToList();
    }

    #endregion

    #region Map points

    public GameState.STATE GetCurrent()
    {
        return currentMapPoint;
    }

    public GameState.STATE GetNext()
    {
        return nextMapPoint;
    }

    public void SetNext(GameState.STATE state)
    {
        nextMapPoint = state;
        Debug.Log("[WorldMapManager] Next map point is " + state, this);
    }

    // A closed point becomes open, or locked when it needs a key.
    public void MakeAvailableMapPointState(GameState.STATE state)
    {
        // The indexer throws KeyNotFoundException for a state that has no map point; only Closed
        // points change, so an Open or Locked point is left as it is.
        MapPointDomain mapPoint = mapPoints[state];

        if (mapPoint.MapPointStatePropertie == MapPointDomain.MapPointState.Closed)
        {
            mapPoint.MapPointStatePropertie = mapPoint.NeedKeysToUnlock ? MapPointDomain.MapPointState.Locked : MapPointDomain.MapPointState.Open;
            Debug.Log("[WorldMapManager] Map point " + state + " is now " + mapPoint.MapPointStatePropertie, this);
        }
    }

    /// <summary>
    /// Star flags are OR-ed in, so a replay with fewer stars never loses a star already reached,
    /// and Replay counts every completion, the first one included.
    /// </summary>
    public void CompleteLevel(GameState.STATE state, bool firstStarReached, bool secondStarReached, bool thirdStarReached)
    {
        MapPointDomain mapPoint = mapPoints[state];

        mapPoint.MapPointStatePropertie = MapPointDomain.MapPointState.Open;
        mapPoint.FirstStarReached |= firstStarReached;
        mapPoint.SecondStarReached |= secondStarReached;
        mapPoint.ThirdStarReached |= thirdStarReached;
        mapPoint.Replay++;

        // Finishing a point makes its linked point available, which becomes Open or Locked through
        // MakeAvailableMapPointState.
        if (mapPoint.MakeAvailableMapPoint != null)
        {
            MakeAvailableMapPointState(mapPoint.MakeAvailableMapPoint.GameState);
        }

        // The storyline advances only when the finished level is the one marked next; replaying an
        // older level leaves the next point alone.
        if (nextMapPoint == state && mapPoint.StorylineLink != null)
        {
            SetNext(mapPoint.StorylineLink.GameState);
        }

        Debug.Log("[WorldMapManager] Completed " + state + " with " + mapPoint.Stars + " stars, " + mapPoint.Replay + " times", this);

        // Each stars goal reached earns a key; the next goal lies a map point's stars further.
        while (CalculateMapPointsStars() >= starsGoal)
        {
            // E.g. goal 3 and a jump from 2 to 7 stars: the loop grants a key at 3, then another
            // at 6, and ends with a goal of 9.
            keys++;
            starsGoal += STARS_PER_MAP_POINT;
            Debug.Log("[WorldMapManager] Stars goal reached: " + keys + " keys, next goal " + starsGoal + " stars", this);
        }
    }

    public int CalculateMapPointsStars()
    {
        // Sums Stars over all points, whatever their state.
        return mapPoints.Values.Sum(mapPoint => mapPoint.Stars);
    }

    public int CalculateMapPointsReplays()
    {
        return mapPoints.Values.Sum(mapPoint => mapPoint.Replay);
    }

    #endregion

    #region World map windows

    // Loads the world map's level and opens the world map there.
    public void LoadWorldMapScene()
    {
        // Set before the load starts, because the map can only be shown after the new level's data
        // has loaded in StateDataLoadFinish.
        showWorldMapOnLoad = true;
        LoadingWindowManager.StartLoadingWindow(worldMapGameState);
    }

    private void ShowWorldMap()
    {
        // The cast result is used without a null check, so this window id must resolve to a
        // UIWorldMapWindow.
        uiWorldMapWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIWorldMapWindow) as UIWorldMapWindow;
        uiWorldMapWindow.OnOutsideMapPointClick = OnMapPointClick;
        uiWorldMapWindow.OnStoreButtonClick = () => Iap.BushidoIapManager.Instance.OpenStoreWindow();
        RefreshWorldMap();
        uiWorldMapWindow.SetCurrentMapPointGameState(currentMapPoint);
        uiWorldMapWindow.SetNextMapPointGameState(nextMapPoint);

        MapPointDomain current;
        if (mapPoints.TryGetValue(currentMapPoint, out current) && current.Dialogue != null && current.Dialogue.Length > 0)
        {
            // The dialogue plays once: when it ends, the point's lines are replaced by an empty
            // array, so the check above fails the next time the map opens. The lambda captures
            // current, the point at the time the map was shown.
            uiWorldMapWindow.OnWorldMapDialogueEnd = () => current.Dialogue = new DialogLineStruct[0];
            uiWorldMapWindow.ConfigureDialogue(current.Dialogue);
        }
    }

    private void RefreshWorldMap()
    {
        uiWorldMapWindow.SetupMapPoints(mapPoints);
        // Passes the player's money, the star total, the previous and current key goals, and the
        // keys; e.g. a goal of 9 passes 6 and 9.
        uiWorldMapWindow.UpdateHud(PlayerComponent.Instance.GetMon(), CalculateMapPointsStars(), starsGoal - STARS_PER_MAP_POINT, starsGoal, keys);
    }

    private void OnMapPointClick(GameState.STATE state)
    {
        // Kept for UnlockSelectedMapPoint, which the unlock window calls back later without an
        // argument.
        selectedMapPoint = state;

        // Open points show their details, Locked points offer a key unlock, and any other state
        // shows the blocked window.
        switch (mapPoints[state].MapPointStatePropertie)
        {
            case MapPointDomain.MapPointState.Open:
                ShowLevelDetail(mapPoints[state]);
                break;
            case MapPointDomain.MapPointState.Locked:
                UIWorldMapUnlockLevel unlockWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIWorldMapUnlockLevelWindow) as UIWorldMapUnlockLevel;
                unlockWindow.onUnlockButtonClick = UnlockSelectedMapPoint;
                unlockWindow.onCancelButtonClick = () => UIManager.Instance.CloseWindow(UIEnumIdentifier.UIWorldMapUnlockLevelWindow);
                // Confirm reuses the cancel handler and only closes the window.
                unlockWindow.onConfirmButtonClick = unlockWindow.onCancelButtonClick;
                break;
            default:
                UIWorldMapLevelBlockedWindow blockedWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIWorldMapLevelBlockedWindow) as UIWorldMapLevelBlockedWindow;
                blockedWindow.onCloseButtonClick = () => UIManager.Instance.CloseWindow(UIEnumIdentifier.UIWorldMapLevelBlockedWindow);
                break;
        }
    }

    private void ShowLevelDetail(MapPointDomain mapPoint)
    {
        UIWorldMapLevelDetailWindow detailWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIWorldMapLevelDetailWindow) as UIWorldMapLevelDetailWindow;
        detailWindow.SetDetailTexts(mapPoint.Title, mapPoint.Subtitle, mapPoint.Description);

        // The XP adjustment is shown only when statistics exist for this level; otherwise the
        // detail shows just its texts.
        if (StatisticsManager.Instance != null && StatisticsManager.Instance.HasGameStateStatistics(mapPoint.GameState))
        {
            int playerLevel = PlayerComponent.Instance.GetLevel();
            detailWindow.SetXpAjustment(StatisticsManager.Instance.BasisStatistics[mapPoint.GameState].ChallengeRating, playerLevel,
                StatisticsManager.Instance.CalculateXpAjustmentPercent(mapPoint.GameState, playerLevel));
        }

        detailWindow.OnOutsideButtonFastTravelClick = () =>
        {
            // Buttons are disabled first so that a second tap cannot start another travel while
            // the level loads.
            detailWindow.DisableButtons();
            Travel(mapPoint.GameState);
        };
        detailWindow.OnOutsideButtonCancelClick = () => UIManager.Instance.CloseWindow(UIEnumIdentifier.UIWorldMapLevelDetailWindow);
    }

    private void Travel(GameState.STATE state)
    {
        Debug.Log("[WorldMapManager] Travelling from " + currentMapPoint + " to " + state, this);

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.OnTravelHappened(true, currentMapPoint, state, 0);
        }

        // The current point is changed and saved before the load starts, so the save already names
        // the destination.
        currentMapPoint = state;
        PersistenceManager.Instance.SaveStateData();
        LoadingWindowManager.StartLoadingWindow(state);
    }

    // Spends a key to open the selected locked point, or tells the player there are not enough keys.
    private void UnlockSelectedMapPoint()
    {
        UIManager.Instance.CloseWindow(UIEnumIdentifier.UIWorldMapUnlockLevelWindow);

        // With no key, the unlock window is already closed and the not-enough-keys window takes
        // its place; the point stays Locked.
        if (keys > 0)
        {
            keys--;
            mapPoints[selectedMapPoint].MapPointStatePropertie = MapPointDomain.MapPointState.Open;
            Debug.Log("[WorldMapManager] Unlocked " + selectedMapPoint + " with a key, " + keys + " left", this);
            // Saved at once so the spent key and the opened point persist, then the map is
            // refreshed to show both.
            PersistenceManager.Instance.SaveStateData();
            RefreshWorldMap();
        }
        else
        {
            UIWorldMapEnoughKeyWindow enoughKeyWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIWorldMapEnoughKeyWindow) as UIWorldMapEnoughKeyWindow;
            enoughKeyWindow.onCancelButtonClick = () => UIManager.Instance.CloseWindow(UIEnumIdentifier.UIWorldMapEnoughKeyWindow);
        }
    }

    #endregion
}
