using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Owns Time.timeScale: normal speed, timed alternate speed, reference-counted pause, and a debug
/// override.
/// </summary>
public class TimeScaleManager : MonoBehaviour
{

    private enum PlaySpeedType
    {
        NORMAL,
        ALTERNATE,
        PAUSE,
        DEBUG
    }

    private const float PAUSE_TIMESCALE = 0.0F;
    private const float DEFAULT_TIMESCALE = 1.0F;
    private const float SLOW_MOTION_COMBAT_SCALE = 0.25F;

    private static TimeScaleManager instance;

    // Current type play speed
    private PlaySpeedType currentPlaySpeedType;

    // The total time the the current timescale are running. It doesn't work for DEBUG and PAUSE time scale types.
    private float timeOnAlternateTimeScale;
    private float alternateTimeScaleDuration;

    // The total number of  createSubscribes during pause
    private int pauseSubcribesCount = 0;   

    // Related to Time.TimeScale
    // The default fixedDeltaTime
    private float originalFixedDeltaTime;
    private float lastRealtimeCurrentTime = 0.0f; // last recorded Time.realtime

    private bool isPaused;

    // Real time Delta Time since last frame
    private static float realtimeDeltaTime;
    public static float RealtimeDeltaTime
    {
        get { return realtimeDeltaTime; }
    }

    // timeScale attributes
    // the change to the time scale is lerp-ed. This is the current time scale
    private float currentTimeScale;
    // The time scale target is the timeScale it is lerping to.
    private float timeScaleTarget;
    private bool linearTransitionOn;
    private bool transitionFromAlternateWithLinearTransition;

    private bool beforePause_LinearTransitionOn;
    private float beforePause_TimeScaleTarget;
    private float beforePause_CurrentTimeScale;
    private PlaySpeedType beforePause_CurrentPlaySpeedType;

    public static TimeScaleManager Instance {
        get {
            return instance;
        }
    }

    public int PauseSubcribesCount
    {
        get
        {
            return pauseSubcribesCount;
        }

        set
        {
            pauseSubcribesCount = value;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // The first instance wins. Later instances only log and still run their own Update, so
        // they can also change Time.timeScale.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[TimeScaleManager] TimeScaleManager has multiple instances and it should have only one.", this);
        }

        // Time scale
        originalFixedDeltaTime = Time.fixedDeltaTime;
        currentPlaySpeedType = PlaySpeedType.NORMAL;

        // Time variables
        timeOnAlternateTimeScale = 0.0F;
        alternateTimeScaleDuration = 0.0F;

        // Lerp-ed Time Scale
        currentTimeScale = Time.timeScale;
        timeScaleTarget = currentTimeScale;

        linearTransitionOn = false;
        transitionFromAlternateWithLinearTransition = true;
    }

    // Use this for early initialization
    void Start()
    {
    }

    public void OnDestroy() {

    }

    // Update is called once per frame
    void Update()
    {
        // Calculate realtime deltatime
        float realtimeCurrent = Time.realtimeSinceStartup;
        // Measured from realtimeSinceStartup, so it keeps advancing while timeScale is 0. It is
        // capped at maximumDeltaTime, so the first frame (lastRealtimeCurrentTime starts at 0) and
        // hitches do not jump the scale.
        realtimeDeltaTime = Mathf.Min(Time.maximumDeltaTime, realtimeCurrent - lastRealtimeCurrentTime);
        lastRealtimeCurrentTime = realtimeCurrent;

        // Time Scale updated only if we are not at PAUSE play speed type
        if (currentPlaySpeedType != PlaySpeedType.PAUSE)
        {

            // Lerp Time scale if it has to lerp
            if (linearTransitionOn)
            {
                if (!Mathf.Approximately(currentTimeScale, timeScaleTarget))
                {
                    if (timeScaleTarget > currentTimeScale)
                    {
                        // Moves at 2 units per real second. Going from 1.0 to 0.25 takes 0.375 s.
                        // The clamp prevents overshooting the target.
                        currentTimeScale += (2.0f * realtimeDeltaTime);
                        if (currentTimeScale > timeScaleTarget)
                        {
                            currentTimeScale = timeScaleTarget;
                        }
                    }
                    else
                    {
                        currentTimeScale -= (2.0f * realtimeDeltaTime);
                        if (currentTimeScale < timeScaleTarget)
                        {
                            currentTimeScale = timeScaleTarget;
                        }
                    }

                    SetTimeScale(currentTimeScale);
                }
            }

            // In case of Alternate TimeScale, we need to know when return to normal
            if (currentPlaySpeedType == PlaySpeedType.ALTERNATE)
            {
                // Duration is counted in real seconds and includes any transition time. Nothing
                // advances while paused.
                timeOnAlternateTimeScale += realtimeDeltaTime;

                if (timeOnAlternateTimeScale > alternateTimeScaleDuration)
                {
                    // Return to Normal TimeScale
                    linearTransitionOn = transitionFromAlternateWithLinearTransition;
                    ResetToNormalSpeedType();
                }
            }
        }
    }

    // TIME MANAGNEMENT
    /// <summary>
	/// Starts the alternate time scale.
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="alternateTimeScale">Alternate time scale.</param>
	public void StartAlternateTimeScale(float duration, float alternateTimeScale = SLOW_MOTION_COMBAT_SCALE, bool immediate = false, bool transitionFromAlternateImmediate = false)
    {
        if (currentPlaySpeedType != PlaySpeedType.PAUSE)
        {
            // Setup Linear transition
            timeScaleTarget = alternateTimeScale;
            if (immediate)
            {
                currentTimeScale = alternateTimeScale;
                SetTimeScale(alternateTimeScale);
            }

            alternateTimeScaleDuration = duration;
            currentPlaySpeedType = PlaySpeedType.ALTERNATE;

            timeOnAlternateTimeScale = 0.0F;

            linearTransitionOn = !immediate;
            transitionFromAlternateWithLinearTransition = !transitionFromAlternateImmediate;
        }
        else
        {
            Debug.LogError("[TimeScaleManager] Trying to change time scale to alternate during pause state!", this);
        }
    }

    public void ResetToNormalSpeedType()
    {
        currentPlaySpeedType = PlaySpeedType.NORMAL;
        ResetTimeScale();
    }

    public bool IsCurrentlyOnNormalSpeedType()
    {
        return currentPlaySpeedType == PlaySpeedType.NORMAL;
    }

    /// <summary>
    /// Sets the time scale target back to the default time scale.
    /// </summary>
    private void ResetTimeScale()
    {
        timeScaleTarget = DEFAULT_TIMESCALE;
        // With the lerp on, only the target changes and Update eases toward it over later frames.
        if (!linearTransitionOn)
        {
            // Set timeScale to default right away.
            currentTimeScale = timeScaleTarget;
            SetTimeScale(currentTimeScale);
        }
    }

    /// <summary>
    /// DEBUG never returns to normal on its own; Update neither lerps nor times it.
    /// </summary>
    public void DebugTimeScale(float debugCurrentTimeScale)
    {
        currentPlaySpeedType = PlaySpeedType.DEBUG;
        linearTransitionOn = false;
        timeScaleTarget = debugCurrentTimeScale;
        currentTimeScale = timeScaleTarget;
        SetTimeScale(currentTimeScale);
    }

    /// <summary>
    /// Reference counted: n calls with true need n calls with false. A false at 0 is ignored. State
    /// is saved only on the 0→1 change and restored only on the →0 change.
    /// </summary>
    public void Pause(bool pause)
    {
        if (pause)
        {
            ++PauseSubcribesCount;
        }
        else if (!pause && PauseSubcribesCount > 0)
        {
            --PauseSubcribesCount;
        }

        // just for while all scripts are uninscribes
        if (!isPaused && (PauseSubcribesCount > 0))
        {
            beforePause_LinearTransitionOn = linearTransitionOn;
            beforePause_TimeScaleTarget = timeScaleTarget;
            beforePause_CurrentTimeScale = currentTimeScale;
            beforePause_CurrentPlaySpeedType = currentPlaySpeedType;

            currentPlaySpeedType = PlaySpeedType.PAUSE;
            linearTransitionOn = false;
            timeScaleTarget = PAUSE_TIMESCALE;
            currentTimeScale = timeScaleTarget;
            SetTimeScale(currentTimeScale);

            // GameManager is notified once per real pause or resume, not on every count change,
            // and before isPaused flips.
            GameManager.Instance.UpdateGameplayState();

            isPaused = true;
        }
        else if (isPaused && (PauseSubcribesCount == 0))
        {
            linearTransitionOn = beforePause_LinearTransitionOn;
            timeScaleTarget = beforePause_TimeScaleTarget;
            currentPlaySpeedType = beforePause_CurrentPlaySpeedType;

            // If a lerp was running, it resumes from the scale it had reached; otherwise the scale
            // jumps straight to the saved target.
            if (!linearTransitionOn)
            {
                currentTimeScale = timeScaleTarget;
            }
            else
            {
                currentTimeScale = beforePause_CurrentTimeScale;
            }
            SetTimeScale(currentTimeScale);

            GameManager.Instance.UpdateGameplayState();

            isPaused = false;
        }
        //Else is NOP
    }

    /// <summary>
    /// Drops every pause request at once regardless of the count.
    /// </summary>
    public void ForceUnpause()
    {
        if (isPaused)
        {
            linearTransitionOn = beforePause_LinearTransitionOn;
            timeScaleTarget = beforePause_TimeScaleTarget;
            currentPlaySpeedType = beforePause_CurrentPlaySpeedType;

            if (!linearTransitionOn)
            {
                currentTimeScale = timeScaleTarget;
            }
            else
            {
                currentTimeScale = beforePause_CurrentTimeScale;
            }
            SetTimeScale(currentTimeScale);

            isPaused = false;
            PauseSubcribesCount = 0;

            GameManager.Instance.UpdateGameplayState();
        }
    }

    private void SetTimeScale(float newTimeScale)
    {
        Time.timeScale = newTimeScale;
        // Keeps physics steps per real second constant. A 0.02 base at scale 0.25 gives 0.005.
        Time.fixedDeltaTime = originalFixedDeltaTime * newTimeScale;
    }
}
