/*
 * Runs the arena as a series of spawner waves. The player picks a mode in a menu window, or the
 * mode starts at once, and StartArena then selects the gang-fight or duel spawner array. Update
 * counts the delay before each next spawner is activated. When a spawner raises
 * OnDoneCustomAction, the controller either waits for the next wave or, after the last wave, moves
 * from gang fights to duels in BOTH mode, or fades out and loads the menu scene. Until StartArena
 * runs, isBetweenWaves stays false, so Update does nothing.
 */
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ArenaModeController : MonoBehaviour
{
    /// <summary>
    /// BOTH runs the gang-fight set first and then the duel set; StartArena also uses it as a
    /// fallback when no single set is chosen.
    /// </summary>
    public enum WaveType
    {
        GANG_FIGHT,
        DUEL,
        BOTH
    }

    [SerializeField] private SpawnerComponent[] gangFightWaves;
    [SerializeField] private SpawnerComponent[] duelWaves;
    [SerializeField] private WaveType wavesToExecute;

    [SerializeField] private float timeBetweenWaves = 5;
    [SerializeField] private bool startWithUIMenu = true;
    
    /// <summary>
    /// Starts at -1 after ResetWavesData because StartNextWave increments before reading, so the
    /// first wave started is index 0.
    /// </summary>
    private int currentWaveIndex;
    private SpawnerComponent currentSpawner;
    private SpawnerComponent[] currentWavesSet;
    private WaveType currentWaveTypeSet;

    /// <summary>
    /// Seconds added up from Time.deltaTime while isBetweenWaves is true, compared against
    /// timeBetweenWaves.
    /// </summary>
    private float counterBetweenWaves = 0;
    private bool isBetweenWaves;

    private UIArenaMenuWindow uiArenaMenuWindow;

    void Start()
    {
        if (startWithUIMenu)
        {
            ShowArenaMenuWindow();
        }
        else
        {
            StartArena(wavesToExecute);
        }
    }

    public void StartArena(WaveType waveType)
    {
        // Kept because OnAllWavesOfCurrentSetFinished reads the chosen mode to decide whether
        // duels follow and which closing message to show.
        wavesToExecute = waveType;
        
        if (wavesToExecute == WaveType.GANG_FIGHT)
        {
            currentWavesSet = gangFightWaves;
            currentWaveTypeSet = WaveType.GANG_FIGHT;
        }
        else if (wavesToExecute == WaveType.DUEL)
        {
            currentWavesSet = duelWaves;
            currentWaveTypeSet = WaveType.DUEL;
        }
        else // if none of the waves is set as first one to be executed...
        {
            // BOTH prefers gang fights when that array has entries and otherwise falls back to
            // duels, so currentWaveTypeSet reflects the set actually running.
            if ((gangFightWaves != null) && (gangFightWaves.Length > 0))
            {
                currentWavesSet = gangFightWaves;
                currentWaveTypeSet = WaveType.GANG_FIGHT;
            }
            else if ((duelWaves != null) && (duelWaves.Length > 0))
            {
                currentWavesSet = duelWaves;
                currentWaveTypeSet = WaveType.DUEL;
            }
            else
            {
                Debug.LogError("[ArenaModeController] No Waves is set!", this);
            }
        }

        // Sets index -1 and the between-waves state, so the first wave of the set starts only
        // after timeBetweenWaves has passed.
        ResetWavesData();
    }

    private void ResetWavesData()
    {
        currentSpawner = null;
        currentWaveIndex = -1;
        counterBetweenWaves = 0;
        isBetweenWaves = true;
    }

    void Update()
    {
        if (isBetweenWaves)
        {
            counterBetweenWaves += Time.deltaTime;

            // With timeBetweenWaves 5, the next wave starts on the first frame where the counter
            // is above 5, not at exactly 5.
            if (counterBetweenWaves > timeBetweenWaves)
            {
                bool thereIsNextWaveOnSet = StartNextWave();

                // StartNextWave fails only when the index has run past the array, which happens
                // when the set has no waves; a finished last wave is handled by
                // OnCurrentSpawnerFinish instead.
                if (!thereIsNextWaveOnSet)
                {
                    OnAllWavesOfCurrentSetFinished();
                }

                // Stays false while a wave is running; OnCurrentSpawnerFinish sets it back to true
                // when more waves remain.
                isBetweenWaves = false;
                counterBetweenWaves = 0;
            }
        }
    }

    private bool StartNextWave()
    {
        currentWaveIndex++;
        if (currentWaveIndex < currentWavesSet.Length)
        {
            StartWave(currentWaveIndex);
            return true;
        }
        return false;
    }

    private void StartWave(int waveIndex)
    {
        if (waveIndex < currentWavesSet.Length)
        {
            // Unsubscribes the previous spawner so that a late done event from it is not counted
            // as the end of the new wave.
            if (currentSpawner != null)
            {
                currentSpawner.OnDoneCustomAction -= OnCurrentSpawnerFinish;
            }

            currentSpawner = currentWavesSet[waveIndex];

            currentSpawner.Activate();
            currentSpawner.MakeAllSpawnedEnemiesAlwaysAwareOfPlayer();
            currentSpawner.OnDoneCustomAction += OnCurrentSpawnerFinish;

            if (currentWaveTypeSet == WaveType.DUEL)
            {
                // The index is 0-based, so the shown number adds 1: index 0 is announced as "# 1".
                HudManager.Instance.CreateFloatingText(PlayerController.Instance.gameObject, "Start Duel # " + (currentWaveIndex + 1) + "!", HudManager.FloatingTextType.DamegeText);
            }
            else
            {
                HudManager.Instance.CreateFloatingText(PlayerController.Instance.gameObject, "Start Wave # " + (currentWaveIndex + 1) + "!", HudManager.FloatingTextType.DamegeText);
            }
        }
        else
        {
            Debug.LogError("[ArenaModeController] Wave Index given is out of bounds of list of waves: " + waveIndex, this);
        }
    }

    void OnCurrentSpawnerFinish()
    {
        if (currentWaveTypeSet == WaveType.DUEL)
        {
            HudManager.Instance.CreateFloatingText(PlayerController.Instance.gameObject, "Duel # " + (currentWaveIndex + 1) + " finished!", HudManager.FloatingTextType.DamegeText);
        }
        else
        {
            HudManager.Instance.CreateFloatingText(PlayerController.Instance.gameObject, "Wave # " + (currentWaveIndex + 1) + " finished!", HudManager.FloatingTextType.DamegeText);
        }

        // With 3 waves, finishing index 0 or 1 starts the wait for the next wave (1 < 2), while
        // finishing index 2 ends the set.
        if (currentWaveIndex < currentWavesSet.Length - 1)
        {
            isBetweenWaves = true;
        }
        else
        {
            OnAllWavesOfCurrentSetFinished();
        }
    }

    void OnAllWavesOfCurrentSetFinished()
    {
        var arenaIsFinished = false;
        
        if (wavesToExecute == WaveType.BOTH)
        {
            // After the gang fights in BOTH mode, the duel array is swapped in and reset, so
            // Update waits timeBetweenWaves and then starts duel 0.
            if (currentWaveTypeSet == WaveType.GANG_FIGHT)
            {
                currentWavesSet = duelWaves;
                currentWaveTypeSet = WaveType.DUEL;
                ResetWavesData();
            }
            else
            {
                arenaIsFinished = true;
            }
        }
        else
        {
            arenaIsFinished = true;
        }

        if (arenaIsFinished)
        {
            // The message depends on the chosen mode, so BOTH ends with the waves message even
            // though duels ran last.
            if (wavesToExecute == WaveType.GANG_FIGHT || wavesToExecute == WaveType.BOTH)
            {
                Debug.Log("[ArenaModeController] All Waves finished!", this);
                HudManager.Instance.CreateFloatingText(PlayerController.Instance.gameObject, "Congratulations!\nAll Waves Finished!", HudManager.FloatingTextType.DamegeText);
                StartCoroutine(ArenaFinished());
            }
            else
            {
                Debug.Log("[ArenaModeController] All Duels finished!", this);
                HudManager.Instance.CreateFloatingText(PlayerController.Instance.gameObject, "Congratulations!\nAll Duels Finished!", HudManager.FloatingTextType.DamegeText);
                StartCoroutine(ArenaFinished());
            }
        }
    }

    /// <summary>
    /// Waits 1.5 s so the message can be read, fades to white over 1.5 s, and then loads the scene
    /// named after the Menu state, about 3 s in all.
    /// </summary>
    private System.Collections.IEnumerator ArenaFinished()
    {
        yield return new WaitForSeconds(1.5f);

        UIManager.Instance.SetFadeInColorAndAlpha(Color.white, 0);
        UIManager.Instance.StartFade(true, 1.5f, 0.0f, null, Color.white);

        yield return new WaitForSeconds(1.5f);

        SceneManager.LoadScene(GameState.STATE.Menu.ToString());
    }

    private void ShowArenaMenuWindow()
    {
        // The "as" cast gives null when the returned window is not a UIArenaMenuWindow, which
        // takes the error branch and starts the arena at once.
        uiArenaMenuWindow = (UIManager.Instance.ShowWindow(UIEnumIdentifier.UIArenaMenuWindow) as UIArenaMenuWindow);
        if (uiArenaMenuWindow != null)
        {
            // Plain assignment replaces any handler already on the window rather than adding
            // another one.
            uiArenaMenuWindow.OnOutsideButtonSurvivalClick = OnSurvivalButtonClick;
            uiArenaMenuWindow.OnOutsideButtonDuelClick = OnDuelButtonClick;
            uiArenaMenuWindow.OnOutsideButtonUltimateClick = OnUltimateButtonClick;
        }
        else
        {
            Debug.LogError("[ArenaModeController] UI Menu could not be instantiated. Starting Arena Mode immediately.", this);
            StartArena(wavesToExecute);
        }
    }

    private void CloseArenaMenuWindow()
    {
        UIManager.Instance.CloseWindow(UIEnumIdentifier.UIArenaMenuWindow);
        // Clearing the callbacks keeps the closed window from calling back into this controller.
        uiArenaMenuWindow.OnOutsideButtonSurvivalClick = null;
        uiArenaMenuWindow.OnOutsideButtonDuelClick = null;
        uiArenaMenuWindow.OnOutsideButtonUltimateClick = null;
    }

    private void OnSurvivalButtonClick()
    {
        // The mode starts before the window closes; each button passes its own WaveType to
        // StartArena.
        StartArena(WaveType.GANG_FIGHT);
        CloseArenaMenuWindow();
    }

    private void OnDuelButtonClick()
    {
        StartArena(WaveType.DUEL);
        CloseArenaMenuWindow();
    }

    private void OnUltimateButtonClick()
    {
        StartArena(WaveType.BOTH);
        CloseArenaMenuWindow();
    }
}
