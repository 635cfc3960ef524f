/*
 * Builds and drives the end-of-level victory window. It pauses time, fills the window with star
 * results and one XP line for each statistic category the level defines, and wires the window's
 * continue and replay buttons back to itself. XP from the player's XP-change events, collected
 * from Start onward, appears as a separate "Extra" line. On continue, a rate prompt may appear
 * first; in every case the window is then closed, time is unpaused and OnContinueButtonClick is
 * raised. One instance is kept in a static field, which Awake sets and OnDestroy clears.
 */
using System;
using Ui;
using UnityEngine;

public class VictoryManager : MonoBehaviour
{

    /// <summary>
    /// The first VictoryManager to run Awake claims this field. Later ones only log a warning and
    /// stay unregistered, so their OnDestroy skips the unsubscribe and clear steps.
    /// </summary>
    static VictoryManager instance;

    public static VictoryManager Instance { get { return instance; } }

    /// <summary>
    /// Raised only after the window has closed on continue, either directly or once the rate
    /// notification closes; it is null-checked before each call.
    /// </summary>
    public System.Action OnContinueButtonClick;

    /// <summary>
    /// One value per star, passed to SetStars. CheckReachedStarState gives PreviouslyReached
    /// priority over Reached.
    /// </summary>
    public enum ReachedStarState { PreviouslyReached, Reached, NotReached };

    UIVictoryWindow uiVictoryWindow;
    /// <summary>
    /// Running sum of (xp - amount) from each OnPlayerXpChange event. It is reset only in Start, so
    /// it covers everything since this component started.
    /// </summary>
    float extraXpGained;

    /// <summary>
    /// Filled in ShowVictoryWindow: the basis holds the level's reference statistics, and the
    /// new-try object holds the current attempt's statistics.
    /// </summary>
    GameStateStatistics currentGameStateBasisStatistics;
    GameStateStatistics currentGameStateNewTryStatistics;

    int OneTimeXP = 0;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[VictoryManager] VictoryManager has multiple instances and it should have only one.", this);
        }
    }

    void Start()
    {
        extraXpGained = 0;
        // If PlayerController is absent when Start runs, no subscription is made and extraXpGained
        // stays 0, so no Extra line is shown.
        if (PlayerController.Instance != null)
        {
            PlayerController.Instance.getPlayerComponent().OnPlayerXpChange += CalculateExtraXpGained;
        }
    }

    void OnDestroy()
    {
        // Only the registered instance unsubscribes and clears the static, so destroying a
        // duplicate leaves the live instance wired. The rate handler is also removed in case
        // destruction happens while the rate notification is still open.
        if (instance == this)
        {
            if (PlayerController.Instance != null)
            {
                PlayerController.Instance.getPlayerComponent().OnPlayerXpChange -= CalculateExtraXpGained;
            }
            if (NotifyManager.Instance != null)
            {
                NotifyManager.Instance.OnRateNotificationClose -= OnRateNotificationClose;
            }
            instance = null;
        }
    }

    /// <summary>
    /// Star states are usually built with CheckReachedStarState. When oneTimeBonusXp is true, the
    /// level's XpBonus gets its own line and is added to the total.
    /// </summary>
    public void ShowVictoryWindow(ReachedStarState firstReachedStarState, ReachedStarState secondReachedStarState, ReachedStarState thirdReachedStarState, bool oneTimeBonusXp)
    {
        uiVictoryWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIVictoryWindow) as UIVictoryWindow;
        // Plain assignment replaces any handler already on the window, so repeated shows never
        // stack handlers.
        uiVictoryWindow.OnOutsideButtonContinueClick = VictoryWindowContinueAction;
        uiVictoryWindow.OnOutsideButtonReplayClick = VictoryWindowReplayAction;
        // The star descriptions come from the basis statistics indexed by GameState.state.
        uiVictoryWindow.SetStars(firstReachedStarState, secondReachedStarState, thirdReachedStarState,
            StatisticsManager.Instance.BasisStatistics[GameState.state].FirstStarText,
            StatisticsManager.Instance.BasisStatistics[GameState.state].SecondStarText,
            StatisticsManager.Instance.BasisStatistics[GameState.state].ThirdStarText);
        int tryAjustment = StatisticsManager.Instance.CalculateNewTryXpAjustmentPercent();
        // The value is a percentage and is shown only below 100, meaning this try earns reduced
        // XP. For example, 75 is displayed and 100 shows nothing.
        if (tryAjustment < 100)
        {
            uiVictoryWindow.SetXpAjustment(tryAjustment);
        }
        // CloseVictoryWindow reverses this pause with ForceUnpause, so every path out of the
        // window must go through it.
        TimeScaleManager.Instance.Pause(true);
        currentGameStateBasisStatistics = StatisticsManager.Instance.BasisStatistics[GameState.currentState];
        currentGameStateNewTryStatistics = StatisticsManager.Instance.NewStatisticTry;
        // A category line is added only when the basis defines at least one item. It shows the
        // new-try count against the basis count, plus the XP from TotalGainedXpOnNewTry run
        // through CalculateLevelXp and floored (3.9 becomes 3).
        if (currentGameStateBasisStatistics.EnemyStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineProgressBar("Enemies beaten: ", currentGameStateNewTryStatistics.EnemyStatistic.Count, currentGameStateBasisStatistics.EnemyStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.EnemyStatistic, currentGameStateNewTryStatistics.EnemyStatistic))));
        }
        if (currentGameStateBasisStatistics.HazardStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineProgressBar("Hazards overcome: ", currentGameStateNewTryStatistics.HazardStatistic.Count, currentGameStateBasisStatistics.HazardStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.HazardStatistic, currentGameStateNewTryStatistics.HazardStatistic))));
        }
        if (currentGameStateBasisStatistics.SecretStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineProgressBar("Secrets unveiled: ", currentGameStateNewTryStatistics.SecretStatistic.Count, currentGameStateBasisStatistics.SecretStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.SecretStatistic, currentGameStateNewTryStatistics.SecretStatistic))));
        }

        // Destroy, Rescue and Collect are labelled with the statistic's own Name instead of a
        // fixed string.
        if (currentGameStateBasisStatistics.DestroyStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineProgressBar(currentGameStateBasisStatistics.DestroyStatistic.Name, currentGameStateNewTryStatistics.DestroyStatistic.Count, currentGameStateBasisStatistics.DestroyStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.DestroyStatistic, currentGameStateNewTryStatistics.DestroyStatistic))));
        }
        if (currentGameStateBasisStatistics.RescueStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineProgressBar(currentGameStateBasisStatistics.RescueStatistic.Name, currentGameStateNewTryStatistics.RescueStatistic.Count, currentGameStateBasisStatistics.RescueStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.RescueStatistic, currentGameStateNewTryStatistics.RescueStatistic))));
        }
        if (currentGameStateBasisStatistics.CollectStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineProgressBar(currentGameStateBasisStatistics.CollectStatistic.Name, currentGameStateNewTryStatistics.CollectStatistic.Count, currentGameStateBasisStatistics.CollectStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.CollectStatistic, currentGameStateNewTryStatistics.CollectStatistic))));
        }
        // From here on, categories use a checkbox line instead of a progress bar, with the same
        // count and XP arguments.
        if (currentGameStateBasisStatistics.LevelCompletedStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Complete Bonus: ", currentGameStateNewTryStatistics.LevelCompletedStatistic.Count, currentGameStateBasisStatistics.LevelCompletedStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.LevelCompletedStatistic, currentGameStateNewTryStatistics.LevelCompletedStatistic))));
        }
        if (currentGameStateBasisStatistics.BossStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Bosses vanquished: ", currentGameStateNewTryStatistics.BossStatistic.Count, currentGameStateBasisStatistics.BossStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.BossStatistic, currentGameStateNewTryStatistics.BossStatistic))));
        }
        if (currentGameStateBasisStatistics.FlawlessStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Flawless: ", currentGameStateNewTryStatistics.FlawlessStatistic.Count, currentGameStateBasisStatistics.FlawlessStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.FlawlessStatistic, currentGameStateNewTryStatistics.FlawlessStatistic))));
        }
        if (currentGameStateBasisStatistics.StealthStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Stealth: ", currentGameStateNewTryStatistics.StealthStatistic.Count, currentGameStateBasisStatistics.StealthStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.StealthStatistic, currentGameStateNewTryStatistics.StealthStatistic))));
        }
        if (currentGameStateBasisStatistics.MeleeStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Melee only: ", currentGameStateNewTryStatistics.MeleeStatistic.Count, currentGameStateBasisStatistics.MeleeStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.MeleeStatistic, currentGameStateNewTryStatistics.MeleeStatistic))));
        }
        if (currentGameStateBasisStatistics.RangedStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Ranged only: ", currentGameStateNewTryStatistics.RangedStatistic.Count, currentGameStateBasisStatistics.RangedStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.RangedStatistic, currentGameStateNewTryStatistics.RangedStatistic))));
        }
        if (currentGameStateBasisStatistics.BladeStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Sharp Melee Weapon only: ", currentGameStateNewTryStatistics.BladeStatistic.Count, currentGameStateBasisStatistics.BladeStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.BladeStatistic, currentGameStateNewTryStatistics.BladeStatistic))));
        }
        if (currentGameStateBasisStatistics.BluntStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Crush Melee Weapon only: ", currentGameStateNewTryStatistics.BluntStatistic.Count, currentGameStateBasisStatistics.BluntStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.BluntStatistic, currentGameStateNewTryStatistics.BluntStatistic))));
        }
        if (currentGameStateBasisStatistics.PoleStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Pole Melee Weapon only: ", currentGameStateNewTryStatistics.PoleStatistic.Count, currentGameStateBasisStatistics.PoleStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.PoleStatistic, currentGameStateNewTryStatistics.PoleStatistic))));
        }
        if (currentGameStateBasisStatistics.DodgeStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("No Dodge: ", currentGameStateNewTryStatistics.DodgeStatistic.Count, currentGameStateBasisStatistics.DodgeStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.DodgeStatistic, currentGameStateNewTryStatistics.DodgeStatistic))));
        }
        if (currentGameStateBasisStatistics.TimeTrialStatistic.Count > 0)
        {
            uiVictoryWindow.AddStaticLineCheckBox("Time Trial: ", currentGameStateNewTryStatistics.TimeTrialStatistic.Count, currentGameStateBasisStatistics.TimeTrialStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.TimeTrialStatistic, currentGameStateNewTryStatistics.TimeTrialStatistic))));
        }
        // Both values are the floored sum. The line appears only when the sum is positive, so a
        // zero or net-negative result is hidden.
        if (extraXpGained > 0)
        {
            uiVictoryWindow.AddStatisticLineSimple("Extra: ", Mathf.FloorToInt(extraXpGained), Mathf.FloorToInt(extraXpGained));
        }
        // This line is always added, with no Count check. Its second argument is the category's XP
        // rather than a basis count.
        uiVictoryWindow.AddStatisticLineSimple("Strike Counter: ", currentGameStateNewTryStatistics.StrikeCounterStatistic.Count, Mathf.FloorToInt(StatisticsManager.Instance.CalculateLevelXp(StatisticData.TotalGainedXpOnNewTry(currentGameStateBasisStatistics.StrikeCounterStatistic, currentGameStateNewTryStatistics.StrikeCounterStatistic))));
        if (oneTimeBonusXp)
        {
            // This line is shown as a completed checkbox (1 of 1) worth the basis XpBonus.
            uiVictoryWindow.AddStaticLineCheckBox("One Time XP Bonus: ", 1, 1, currentGameStateBasisStatistics.XpBonus);
            // The bonus is added after flooring the try total. For example, XpBonus 50 with a
            // total gain of 120.7 gives 50 + 120 = 170.
            uiVictoryWindow.SetTotalXp(currentGameStateBasisStatistics.XpBonus + Mathf.FloorToInt(GameStateStatistics.TotalGameStateXpGainOnNewTry(currentGameStateBasisStatistics, currentGameStateNewTryStatistics)));
        }
        else
        {
            // Without the bonus, the total is the floored try gain alone, so 120.7 becomes 120.
            uiVictoryWindow.SetTotalXp(Mathf.FloorToInt(GameStateStatistics.TotalGameStateXpGainOnNewTry(currentGameStateBasisStatistics, currentGameStateNewTryStatistics)));
        }
    }

    void CalculateExtraXpGained(float amount, float xp)
    {
        // For example, an event with amount 10 and xp 12 adds 2. An event where xp is less than
        // amount lowers the sum.
        extraXpGained += xp - amount;
    }

    /// <summary>
    /// If previouslyReachedStar is true, the result is PreviouslyReached whatever reachedStar is.
    /// If only reachedStar is true, the result is Reached. If neither is true, it stays NotReached.
    /// </summary>
    public static ReachedStarState CheckReachedStarState(bool previouslyReachedStar, bool reachedStar)
    {
        ReachedStarState reachedStarState = ReachedStarState.NotReached;
        if (previouslyReachedStar || reachedStar)
        {
            reachedStarState = previouslyReachedStar ? ReachedStarState.PreviouslyReached : ReachedStarState.Reached;
        }
        return reachedStarState;
    }

    public void CloseVictoryWindow()
    {
        // This uses the window reference stored by ShowVictoryWindow, so ShowVictoryWindow must
        // have run first.
        UIManager.Instance.CloseWindow(UIEnumIdentifier.UIVictoryWindow);
        // The handlers were assigned with =, so removing them here leaves both window callbacks
        // empty until the next show.
        uiVictoryWindow.OnOutsideButtonReplayClick -= VictoryWindowReplayAction;
        uiVictoryWindow.OnOutsideButtonContinueClick -= VictoryWindowContinueAction;
        TimeScaleManager.Instance.ForceUnpause();
    }

    void VictoryWindowContinueAction()
    {
        // Counts the stars recorded on the world-map point for GameState.state, from 0 to 3.
        int starReachedCount = 0;
        if (WorldMapManager.Instance.MapPoints[GameState.state].FirstStarReached)
        {
            starReachedCount++;
        }
        if (WorldMapManager.Instance.MapPoints[GameState.state].SecondStarReached)
        {
            starReachedCount++;
        }
        if (WorldMapManager.Instance.MapPoints[GameState.state].ThirdStarReached)
        {
            starReachedCount++;
        }
        // The prompt appears when at least two stars are recorded and PlayerPrefs has no "Rated"
        // key. In that case the window stays open and the continue steps move to
        // OnRateNotificationClose.
        if (starReachedCount > 1 && !PlayerPrefs.HasKey("Rated"))
        {
            NotifyManager.Instance.ShowRateNotification();
            // Subscribed only on this branch. The handler removes itself, so each prompt triggers
            // one continue.
            NotifyManager.Instance.OnRateNotificationClose += OnRateNotificationClose;
        }
        else
        {
            CloseVictoryWindow();
            if (OnContinueButtonClick != null)
            {
                OnContinueButtonClick();
            }
        }
    }

    void OnRateNotificationClose()
    {
        // Unsubscribing first keeps later rate notifications from closing the window or raising
        // continue again. The steps after it mirror the direct continue branch.
        NotifyManager.Instance.OnRateNotificationClose -= OnRateNotificationClose;
        CloseVictoryWindow();
        if (OnContinueButtonClick != null)
        {
            OnContinueButtonClick();
        }
    }

    void VictoryWindowReplayAction()
    {
        // Replay never raises OnContinueButtonClick. Closing first removes the handlers and
        // unpauses time before the loading window starts.
        CloseVictoryWindow();
        LoadingWindowManager.StartLoadingWindow();
    }
}
