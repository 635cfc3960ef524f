using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using Ui;

/// <summary>
/// Component that complete the current level.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CloseGesture")]
public class LevelCompleteGameAction : MonoBehaviour
{
    private const float FADE_IN_DURATION = 1.5f;

    [SerializeField]
    private int spawnPositionIndex;

    [SerializeField]
    private bool completeLevel;

    [SerializeField]
    private bool showVictoryWindow;

    [SerializeField]
    private bool saveGame;

    /// <summary>
    /// GoToWorldMap... if all the below are turned off, it loads the Level_A_AkoCastle game state
    /// </summary>
    [Header("Go to World Map")]
    [SerializeField]
    private bool goToWorldMap;

    /// <summary>
    /// Boolean to switch directly to another game state
    /// </summary>
    [Header("Go to game state")]
    [SerializeField]
    private bool goToGameState;

    /// <summary>
    /// Boolean used to switch to a specific game state with a cutscene.
    /// Needs to be turned to true only if you want to use a cutscene
    /// for switching scenes. It requires the cutscene name and the new 
    /// game state to load.
    /// </summary>
    [Header("Go to Cutscene and go to game state")]
    [SerializeField]
    private bool showCutscene;

    /// <summary>
    /// Cutscene name to load before switching scene.
    /// </summary>
    [SerializeField]
    private string cutsceneName;

    /// <summary>
    /// Next game state to load either when using
    /// a cutscene first either for direct scene load.
    /// </summary>
    [Header("Next Game State for cutscene and direct game state load")]
    [SerializeField]
    private GameState.STATE nextGameState;

    /// <summary>
    /// Boolean used to switch to a level by hardcoding the
    /// scene name. If true, it requires the scene name.
    /// </summary>
    [Header("Load scene by string")]
    [SerializeField]
    private bool goToScene;

    /// <summary>
    /// Scene to load.
    /// </summary>
    [SerializeField]
    private string sceneName;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    /// <summary>
    /// Done is signalled first, before statistics, saving and any scene change, so the action
    /// completes even though the scene will be replaced.
    /// </summary>
    private void ObjectOnActivated(GameAction obj)
    {
        gameAction.Done();

        // The map point's star flags are read before CompleteLevel so that the victory window can
        // compare the earlier flags with the stars just reached.
        if (completeLevel)
        {
            // Statistics
            StatisticsManager.Instance.TriggerStatisticsOnLevelComplete();
            // Check if the bonus XP is going to be awarded
            bool oneTimeBonusAwarded = StatisticsManager.Instance.CheckOneTimeBonusXp();

            // Previous state of stars
            bool firstStarAchievedBefore =
                WorldMapManager.Instance.MapPoints[GameState.state].FirstStarReached;
            bool secondStarAchievedBefore =
                WorldMapManager.Instance.MapPoints[GameState.state].SecondStarReached;
            bool thirdStarAchievedBefore =
                WorldMapManager.Instance.MapPoints[GameState.state].ThirdStarReached;

            // Current state of stars
            WorldMapManager.Instance.CompleteLevel(
                GameState.state
                , StatisticsManager.Instance.FirstStarReached()
                , StatisticsManager.Instance.SecondStarReached()
                , StatisticsManager.Instance.ThirdStarReached());

            AnalyticsManager.Instance.PlayerCompletedLevel();

            if (showVictoryWindow)
            {
                VictoryManager.Instance.ShowVictoryWindow(
                    VictoryManager.CheckReachedStarState(firstStarAchievedBefore, StatisticsManager.Instance.FirstStarReached()),
                    VictoryManager.CheckReachedStarState(secondStarAchievedBefore, StatisticsManager.Instance.SecondStarReached()),
                    VictoryManager.CheckReachedStarState(thirdStarAchievedBefore, StatisticsManager.Instance.ThirdStarReached()),
                    oneTimeBonusAwarded);
                // Navigation is deferred until the player presses continue on the victory window.
                VictoryManager.Instance.OnContinueButtonClick += ChooseAction;
            }
        }
        // The spawn index only applies to nextGameState when a cutscene, game state or scene route
        // is on. With only goToWorldMap set, or no route at all, the spawn is reset to index 0 of
        // Level_A_AkoCastle.
        if (showCutscene || goToGameState || goToScene)
            SpawnManager.Instance.SetSpawnPositionIndex(nextGameState, spawnPositionIndex);
        else
            SpawnManager.Instance.SetSpawnPositionIndex(GameState.STATE.Level_A_AkoCastle, 0);

        // completeLevel always saves, even with saveGame off. The save runs after the spawn index
        // above has been set.
        if (saveGame || completeLevel)
            PersistenceManager.Instance.SaveStateData();

        // If no victory window was opened, navigation happens at once. Otherwise the continue
        // button calls ChooseAction later.
        if (!completeLevel || !showVictoryWindow)
        {
            ChooseAction();
        }
    }

    /// <summary>
    /// Routes are checked in a fixed priority: world map, cutscene, game state, then scene. The
    /// first enabled one wins. With none enabled, the castle is loaded and the level is reported as
    /// abandoned.
    /// </summary>
    private void ChooseAction()// Choose witch action to do
    {
        if (goToWorldMap)
        {
            WorldMapManager.Instance.LoadWorldMapScene();
        }
        else if (showCutscene)
        {
            // The cutscene must have an activated action to load the proper scene
            Ui.UIManager.Instance.StartFade(true, FADE_IN_DURATION, 0f, StartCutsceneSet, Color.black);
        }
        else if (goToGameState)
        {
            Ui.UIManager.Instance.StartFade(true, FADE_IN_DURATION, 0f, StartGameStateSet, Color.black);
        }
        else if (goToScene)
        {
            UIManager.Instance.StartFade(true, FADE_IN_DURATION, 0.0f, LoadSceneSet, Color.black);
        }
        else
        {
            // The abandonment is reported only when the analytics manager exists.
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.PlayerAbandonedLevel(AnalyticsManager.AbandonedLevelReasonEnum.WorldMap);
            }
            LoadingWindowManager.StartLoadingWindow(GameState.STATE.Level_A_AkoCastle);
        }
    }

    /// <summary>
    /// The scene is loaded directly without the loading window, so the cutscene itself has to move
    /// on to nextGameState.
    /// </summary>
    private void StartCutsceneSet()
    {
        SceneManager.LoadScene(cutsceneName);
    }

    private void StartGameStateSet()
    {
        LoadingWindowManager.StartLoadingWindow(nextGameState);
    }

    /// <summary>
    /// Loads the scene.
    /// </summary>
    private void LoadSceneSet()
    {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
    }
}
