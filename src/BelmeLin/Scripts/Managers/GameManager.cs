/*
 * Scene-wide manager with four jobs. It keeps the gameplay state, derived from pause subscribers
 * and the cinematic and interaction counters. It pushes loaded save data into the player and pulls
 * it back before saving. It handles kill rewards and restarts, and it runs timed callbacks held in
 * static tables. The first instance subscribes to PersistenceManager events in Awake and requests
 * the load in Start, so the subscription exists before the load. When that instance is destroyed,
 * it clears the timed callbacks and unsubscribes.
 */
using System;
using System.Collections.Generic;
using Ui;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public enum GameplayState
    {
        GAMEPLAY,
        CINEMATIC,
        PLAYER_ON_INTERACTION,
        PAUSE
    }

    /// <summary>
    /// A timed callback entry. timer accumulates seconds since the last firing, and time is the
    /// interval to reach.
    /// </summary>
    private class CustomUpdate
    {
        public float time;
        public float timer;
        public Action<string> callback;
        public bool repeat;
        public bool ignoreTimeScale;
        public bool runWhilePaused;
    }

    private static GameManager instance;
    /// <summary>
    /// Static so GetGameplayState works without an instance; reset to GAMEPLAY whenever a new first
    /// instance wakes.
    /// </summary>
    private static GameplayState gameplayState = GameplayState.GAMEPLAY;
    private static readonly Dictionary<string, CustomUpdate> customUpdates = new Dictionary<string, CustomUpdate>();
    /// <summary>
    /// Ids queued here are removed from customUpdates at the end of the next Update pass.
    /// </summary>
    private static readonly List<string> customUpdatesToDelete = new List<string>();

    [SerializeField] private bool useSlowMotionForParry = true;
    [SerializeField] private float defeatedWindowDelay = 2f;
    [SerializeField] private float restartFadeDuration = 1.5f;

    private readonly List<KeyToActivateLogic> listOfKeysToActivateLogic = new List<KeyToActivateLogic>();
    /// <summary>
    /// Counted, so nested start/stop pairs work; the state leaves CINEMATIC only after every
    /// StartCinematic has a matching StopCinematic.
    /// </summary>
    private int cinematicCount;
    private int interactionCount;
    /// <summary>
    /// Sums scaled delta time, so slow motion slows it and a zero time scale stops it.
    /// </summary>
    private float gameplayTime;
    private CameraController.SideOfCamera duelCameraSide = CameraController.SideOfCamera.Right;

    public event Action<GameplayState, GameplayState> OnGameplayStateChange;

    public static GameManager Instance
    {
        get { return instance; }
    }

    public bool UseSlowMotionForParry
    {
        get { return useSlowMotionForParry; }
    }

    public float GameplayTime
    {
        get { return gameplayTime; }
    }

    public List<KeyToActivateLogic> ListOfKeysToActivateLogic
    {
        get { return listOfKeysToActivateLogic; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            gameplayState = GameplayState.GAMEPLAY;

            if (PersistenceManager.Instance != null)
            {
                PersistenceManager.Instance.OnStateDataLoaded += StateDataLoaded;
                PersistenceManager.Instance.OnWillSaveStateData += WillSaveStateData;
            }
        }
        else
        {
            Debug.LogWarning("[GameManager] GameManager has multiple instances and it should have only one.", this);
        }
    }

    private void Start()
    {
        if (instance == this && PersistenceManager.Instance != null)
        {
            PersistenceManager.Instance.LoadStateData();
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            customUpdates.Clear();
            customUpdatesToDelete.Clear();

            if (PersistenceManager.Instance != null)
            {
                PersistenceManager.Instance.OnStateDataLoaded -= StateDataLoaded;
                PersistenceManager.Instance.OnWillSaveStateData -= WillSaveStateData;
            }
        }
    }

    private void Update()
    {
        gameplayTime += Time.deltaTime;

        // Iterates a copy of the keys, because the loop removes one-shot entries and callbacks may
        // add or delete entries, and changing a Dictionary during enumeration throws.
        foreach (string id in new List<string>(customUpdates.Keys))
        {
            CustomUpdate customUpdate;
            // An id missing from the table was removed by an earlier callback in this same pass.
            if (!customUpdates.TryGetValue(id, out customUpdate) || (gameplayState == GameplayState.PAUSE && !customUpdate.runWhilePaused))
            {
                continue;
            }

            // Example: time 0.5 with 0.2-second frames gives 0.2, 0.4, then 0.6, which fires and
            // resets to 0, dropping the extra 0.1.
            customUpdate.timer += customUpdate.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

            if (customUpdate.timer >= customUpdate.time)
            {
                customUpdate.timer = 0f;

                if (!customUpdate.repeat)
                {
                    // Removed before the callback runs, so the callback can re-create the same id
                    // without it being removed afterwards.
                    customUpdates.Remove(id);
                }

                customUpdate.callback(id);
            }
        }

        // Applied after the loop, so a repeating update can queue its own deletion from inside its
        // callback.
        for (int i = 0; i < customUpdatesToDelete.Count; i++)
        {
            customUpdates.Remove(customUpdatesToDelete[i]);
        }

        customUpdatesToDelete.Clear();
    }

    #region Persistence

    private void StateDataLoaded(PersistenceStateData data)
    {
        PlayerComponent player = PlayerComponent.Instance;

        if (player != null)
        {
            player.InitializePlayerByLevel(data.Level);
            player.InitializeXp(data.TotalExperience);
            player.SetMon(data.Mon);
            player.PowerPoints = data.PowerPoints;
            player.SkillPoints = data.SkillPoints;
            player.SetHealth(data.CurrentHealth);
        }
    }

    private void WillSaveStateData(PersistenceStateData data)
    {
        PlayerComponent player = PlayerComponent.Instance;

        if (player != null)
        {
            data.Level = player.GetLevel();
            data.TotalExperience = player.GetXp();
            data.Mon = player.GetMon();
            data.PowerPoints = player.PowerPoints;
            data.SkillPoints = player.SkillPoints;
            data.CurrentHealth = player.GetHealth();
        }
    }

    #endregion

    #region Gameplay state

    public static GameplayState GetGameplayState()
    {
        return gameplayState;
    }

    public void UpdateGameplayState()
    {
        GameplayState newState;

        // Priority is PAUSE, then CINEMATIC, then PLAYER_ON_INTERACTION, then GAMEPLAY. Example:
        // one cinematic and one interaction give CINEMATIC; stopping the cinematic gives
        // PLAYER_ON_INTERACTION.
        if (TimeScaleManager.Instance != null && TimeScaleManager.Instance.PauseSubcribesCount > 0)
        {
            newState = GameplayState.PAUSE;
        }
        else if (cinematicCount > 0)
        {
            newState = GameplayState.CINEMATIC;
        }
        else if (interactionCount > 0)
        {
            newState = GameplayState.PLAYER_ON_INTERACTION;
        }
        else
        {
            newState = GameplayState.GAMEPLAY;
        }

        // The event fires only on an actual change, with the old state first.
        if (newState != gameplayState)
        {
            GameplayState previousState = gameplayState;
            gameplayState = newState;
            Debug.Log("[GameManager] Gameplay state " + previousState + " -> " + newState, this);

            if (OnGameplayStateChange != null)
            {
                OnGameplayStateChange(previousState, newState);
            }
        }
    }

    public void StartCinematic()
    {
        cinematicCount++;
        UpdateGameplayState();
    }

    public void StopCinematic()
    {
        // Clamped at zero, so an unmatched Stop can't push the counter negative.
        cinematicCount = Mathf.Max(0, cinematicCount - 1);
        UpdateGameplayState();
    }

    public void StartInteraction()
    {
        interactionCount++;
        UpdateGameplayState();
    }

    public void StopInteraction()
    {
        interactionCount = Mathf.Max(0, interactionCount - 1);
        UpdateGameplayState();
    }

    #endregion

    #region Kills and restarts

    public void NotifyKill(AbstractCharacterController killer, AbstractCharacterController target, bool byFall = false, bool byDeathArea = false)
    {
        CharacterComponent targetCharacter = target.GetCharacterComponent();
        Debug.Log("[GameManager] " + target.name + " killed by " + (killer != null ? killer.name : (byFall ? "a fall" : "the environment")), this);

        if (targetCharacter.IsPlayer)
        {
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.PlayerDied(killer, byFall, byDeathArea);
            }

            // Invoke finds the method by name, so renaming ShowDefeatedWindow would keep this from
            // calling it, with no compile error.
            Invoke("ShowDefeatedWindow", defeatedWindowDelay);
            return;
        }

        EnemyComponent enemy = targetCharacter as EnemyComponent;
        PlayerComponent player = PlayerComponent.Instance;

        if (enemy != null && player != null)
        {
            // The XP value comes from the statistic triggered for a boss or a regular enemy.
            player.GainXp(StatisticsManager.Instance.TriggerStatistic(enemy.IsBoss ? StatisticsManager.StatisticTriggerType.Boss : StatisticsManager.StatisticTriggerType.Enemy));
            player.AddMon(enemy.GetMonDropAmount());

            int kiDrop = enemy.GetKiDropAmount();
            // Orbs are created only for a positive drop.
            if (kiDrop > 0)
            {
                KiOrbsController.Instance.CreateOrbs(enemy.transform.position, kiDrop);
            }
        }
    }

    private void ShowDefeatedWindow()
    {
        DefeatedManager.Instance.ShowDefeatedWindow();
    }

    public void RestartFromCheckPoint(bool playAnimation)
    {
        Transform checkPoint = CheckPointsManager.Instance.GetCurrentCheckPoint().transform;
        PlayerController player = PlayerController.Instance;

        Debug.Log("[GameManager] Restarting from checkpoint " + checkPoint.name, this);
        // Warp moves the NavMeshAgent itself, so the agent and the transform both end up at the
        // checkpoint.
        player.NavMeshAgent.Warp(checkPoint.position);
        player.transform.rotation = checkPoint.rotation;
        player.Resurrect(playAnimation);
        UIManager.Instance.StartFade(false, restartFadeDuration, 0f, null, Color.black);
    }

    public void RestartFromBeginning()
    {
        Debug.Log("[GameManager] Restarting " + GameState.state + " from the beginning", this);
        // Reloads whatever GameState.state currently names, through the loading window.
        LoadingWindowManager.StartLoadingWindow(GameState.state);
    }

    #endregion

    #region Camera and logic keys

    public void SwitchDuelCamera()
    {
        CameraController cameraController = CameraController.Instance;

        if (cameraController.IsOnDuelCamera())
        {
            // Already on the duel camera, each call flips the side between Left and Right;
            // otherwise the call switches to the third-person camera.
            duelCameraSide = duelCameraSide == CameraController.SideOfCamera.Left ? CameraController.SideOfCamera.Right : CameraController.SideOfCamera.Left;
            cameraController.SwitchDuelCameraSide(duelCameraSide);
        }
        else
        {
            cameraController.SwitchThirdPersonCamera();
        }
    }

    public KeyToActivateLogic FindKeyToActivateLogicObject(Transform from, float radius, string key)
    {
        KeyToActivateLogic nearest = null;
        // The squared radius is the starting bound, so only keys within radius match, and each
        // closer match tightens it. Example: radius 3 gives 9. Because of <=, an equally distant
        // later candidate replaces an earlier one.
        float nearestSqrDistance = radius * radius;

        for (int i = 0; i < listOfKeysToActivateLogic.Count; i++)
        {
            KeyToActivateLogic candidate = listOfKeysToActivateLogic[i];
            float sqrDistance = (candidate.transform.position - from.position).sqrMagnitude;

            if (candidate.KeyExpected == key && sqrDistance <= nearestSqrDistance)
            {
                nearest = candidate;
                nearestSqrDistance = sqrDistance;
            }
        }

        return nearest;
    }

    #endregion

    #region Custom updates

    // Calls callback(id) after time seconds (every time seconds when repeat; every frame when time is 0), while this level runs.
    public static string createCustomUpdate(float time, Action<string> callback, bool repeat, string id = null, bool ignoreTimeScale = false, bool runWhilePaused = false)
    {
        if (string.IsNullOrEmpty(id))
        {
            // A null or empty id gets a fresh GUID, which is returned so the caller can delete it
            // later.
            id = Guid.NewGuid().ToString();
        }

        // Drops a pending deletion of this id, so the entry created here is not removed at the end
        // of the frame.
        customUpdatesToDelete.Remove(id);
        // Replaces any existing entry with this id, which restarts its timer at zero.
        customUpdates[id] = new CustomUpdate
        {
            time = time,
            callback = callback,
            repeat = repeat,
            ignoreTimeScale = ignoreTimeScale,
            runWhilePaused = runWhilePaused
        };

        return id;
    }

    public static void deleteCustomUpdate(string id, bool immediately)
    {
        // A deferred deletion waits for the end of the Update pass, so a callback can remove an
        // entry while the loop is running.
        if (immediately)
        {
            customUpdates.Remove(id);
        }
        else
        {
            customUpdatesToDelete.Add(id);
        }
    }

    public static bool hasCustomUpdateKey(string id)
    {
        return id != null && customUpdates.ContainsKey(id);
    }

    #endregion
}
