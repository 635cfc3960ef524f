/*
 * Tracks per-level statistics that turn player actions into experience points and star ratings, as
 * a Unity singleton. Authored target statistics for each game state are read from the inspector in
 * Awake, while saved player statistics arrive through PersistenceManager's load event and are
 * written back through its save event. When loading finishes a new try starts for the current
 * state. Gameplay then calls TriggerStatistic, which crosses the target, saved and try entries of
 * one category into an XP value, scaled down when the player out-levels the state's challenge
 * rating. At level end the completion bonuses are awarded and the star checks compare try counts
 * against the targets.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{

    /// <summary>
    /// Each member selects one statistic field of GameStateStatistics in the switches below and
    /// also serves as a star unlock selector. Every member has its own case there, so the default
    /// branches are reached only by values cast from outside the defined range.
    /// </summary>
    public enum StatisticTriggerType { Enemy, Hazard, Secret, LevelCompleted, Boss, Flawless, Stealth, Ranged, Melee, StrikeCounter, Destroy, Rescue, Collect, Blade, Blunt, Pole, Dodge, TimeTrial }

    // Singleton.
    private static StatisticsManager instance;
    public static StatisticsManager Instance { get { return instance; } }

    /// <summary>
    /// Authored target statistics, one entry per game state. They are copied into basisStatistics
    /// in Awake, where Dictionary.Add throws if two entries share a GameState.
    /// </summary>
    [SerializeField]
    private GameStateStatistics[] basisStatisticsInspector;
    private Dictionary<GameState.STATE, GameStateStatistics> basisStatistics;
    /// <summary>
    /// Saved statistics per game state. Created only in StateDataLoaded, so it stays null until the
    /// persistence load event has fired.
    /// </summary>
    private Dictionary<GameState.STATE, GameStateStatistics> authenticatedStatistics;
    /// <summary>
    /// The statistics of the attempt in progress. It is replaced, not reset, by each
    /// StartNewStatisticTry and is null until the first call.
    /// </summary>
    private GameStateStatistics newStatisticTry;
    public GameStateStatistics NewStatisticTry { get { return newStatisticTry; } }
    public Dictionary<GameState.STATE, GameStateStatistics> BasisStatistics { get { return basisStatistics; } }

    //Patch XP
    [SerializeField]
    private float xpReductionPowerBase = 2.0f;
    /// <summary>
    /// Player level captured when the try starts. Scaling uses this value, so levelling up mid-try
    /// does not change the reduction for the rest of that try.
    /// </summary>
    private int newStatisticTryPlayerLevel;
    public float XpPowerBase { get { return xpReductionPowerBase; } set { xpReductionPowerBase = value; } }
    public int NewStatisticTryPlayerLevel { get { return newStatisticTryPlayerLevel; } set { newStatisticTryPlayerLevel = value; } }

    // Initialize the singleton instance of the StatisticsManager.
    void Awake()
    {
        // Only the first instance subscribes to the persistence events and builds the basis
        // dictionary. A later instance only logs a warning, leaving its own basisStatistics null.
        if (instance == null)
        {
            instance = this;

            // PersistenceManager.Instance must already exist when this Awake runs, because the
            // subscriptions dereference it directly.
            PersistenceManager.Instance.OnStateDataLoaded += StateDataLoaded;
            PersistenceManager.Instance.OnStateDataLoadFinish += OnStateDataLoadFinish;
            PersistenceManager.Instance.OnWillSaveStateData += WillSaveStateData;

            // Lookup built from the inspector array so per-state targets can be found by key
            // instead of by scanning the array.
            basisStatistics = new Dictionary<GameState.STATE, GameStateStatistics>();
            for (int i = 0; i < basisStatisticsInspector.Length; i++)
            {
                basisStatistics.Add(basisStatisticsInspector[i].GameState, basisStatisticsInspector[i]);
            }

        }
        else
        {
            Debug.LogWarning("[StatisticsManager] StatisticsManager has multiple instances and it should have only one.", this);
        }
    }

    // Cleanup singleton.
    void OnDestroy()
    {

        // The check stops a duplicate that is being destroyed from clearing the reference held by
        // the active instance.
        if (instance == this)
        {
            instance = null;
        }
    }

    public Dictionary<GameState.STATE, GameStateStatistics> AuthenticatedStatistics { get { return authenticatedStatistics; } }

    /// <summary>
    /// Begins a fresh attempt for the given state and requires StateDataLoaded to have run first,
    /// since it reads authenticatedStatistics. It creates an empty saved entry only for states that
    /// have targets and no saved entry yet. That guarantees the authenticatedStatistics indexer in
    /// TriggerStatistic finds the key, while saved progress is never overwritten.
    /// </summary>
    public void StartNewStatisticTry(GameState.STATE tryingGameState)
    {
        newStatisticTry = new GameStateStatistics() { GameState = tryingGameState };
        if (basisStatistics.ContainsKey(tryingGameState) && !authenticatedStatistics.ContainsKey(tryingGameState))
        {
            authenticatedStatistics.Add(tryingGameState, new GameStateStatistics() { GameState = tryingGameState });
        }
        // Without a player component the previous try's captured level is kept.
        if (PlayerComponent.Instance != null)
        {
            newStatisticTryPlayerLevel = PlayerComponent.Instance.GetLevel();
        }
    }
    /// <summary>
    /// Awards XP for one occurrence of the given category, and returns 0 when the try's state has
    /// no targets. It needs a started try, because the first step reads newStatisticTry.GameState.
    /// Each case passes the target, saved and try entries of the same category to
    /// StatisticData.CrossStatisticsData and then scales the result by player level.
    /// </summary>
    public float TriggerStatistic(StatisticTriggerType statisticTriggerType)
    {
        if (basisStatistics.ContainsKey(newStatisticTry.GameState))
        {
            float xpReward;
            switch (statisticTriggerType)
            {
                case StatisticTriggerType.Enemy:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].EnemyStatistic, authenticatedStatistics[newStatisticTry.GameState].EnemyStatistic, newStatisticTry.EnemyStatistic);
                    break;
                case StatisticTriggerType.Hazard:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].HazardStatistic, authenticatedStatistics[newStatisticTry.GameState].HazardStatistic, newStatisticTry.HazardStatistic);
                    // The counter text is built after CrossStatisticsData has run on the try
                    // entry. It shows the try count over the target count, for example 2 of 5
                    // hazards.
                    NotifyManager.Instance.ShowSimplePushNotification(newStatisticTry.HazardStatistic.Count + "/" + BasisStatistics[newStatisticTry.GameState].HazardStatistic.Count + " Hazard unveiled", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                    break;
                case StatisticTriggerType.Secret:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].SecretStatistic, authenticatedStatistics[newStatisticTry.GameState].SecretStatistic, newStatisticTry.SecretStatistic);
                    NotifyManager.Instance.ShowSimplePushNotification(newStatisticTry.SecretStatistic.Count + "/" + BasisStatistics[newStatisticTry.GameState].SecretStatistic.Count + " Secrets unveiled", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                    break;
                case StatisticTriggerType.LevelCompleted:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].LevelCompletedStatistic, authenticatedStatistics[newStatisticTry.GameState].LevelCompletedStatistic, newStatisticTry.LevelCompletedStatistic);
                    break;
                case StatisticTriggerType.Boss:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].BossStatistic, authenticatedStatistics[newStatisticTry.GameState].BossStatistic, newStatisticTry.BossStatistic);
                    NotifyManager.Instance.ShowSimplePushNotification("Boss defeated", UISimplePushNotification.SimpleNotificationStartPosition.Right);
                    break;
                case StatisticTriggerType.Destroy:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].DestroyStatistic, authenticatedStatistics[newStatisticTry.GameState].DestroyStatistic, newStatisticTry.DestroyStatistic);
                    // The label of this notification and the next two comes from the target
                    // entry's Name, so the text depends on what was authored for that state.
                    NotifyManager.Instance.ShowSimplePushNotification(newStatisticTry.DestroyStatistic.Count + "/" + BasisStatistics[newStatisticTry.GameState].DestroyStatistic.Count + " " + basisStatistics[newStatisticTry.GameState].DestroyStatistic.Name, UISimplePushNotification.SimpleNotificationStartPosition.Right);
                    break;
                case StatisticTriggerType.Rescue:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].RescueStatistic, authenticatedStatistics[newStatisticTry.GameState].RescueStatistic, newStatisticTry.RescueStatistic);
                    NotifyManager.Instance.ShowSimplePushNotification(newStatisticTry.RescueStatistic.Count + "/" + BasisStatistics[newStatisticTry.GameState].RescueStatistic.Count + " " + basisStatistics[newStatisticTry.GameState].RescueStatistic.Name, UISimplePushNotification.SimpleNotificationStartPosition.Right);
                    break;
                case StatisticTriggerType.Collect:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].CollectStatistic, authenticatedStatistics[newStatisticTry.GameState].CollectStatistic, newStatisticTry.CollectStatistic);
                    NotifyManager.Instance.ShowSimplePushNotification(newStatisticTry.CollectStatistic.Count + "/" + BasisStatistics[newStatisticTry.GameState].CollectStatistic.Count + " " + basisStatistics[newStatisticTry.GameState].CollectStatistic.Name, UISimplePushNotification.SimpleNotificationStartPosition.Right);
                    break;
                case StatisticTriggerType.Flawless:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].FlawlessStatistic, authenticatedStatistics[newStatisticTry.GameState].FlawlessStatistic, newStatisticTry.FlawlessStatistic);
                    break;
                case StatisticTriggerType.Stealth:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].StealthStatistic, authenticatedStatistics[newStatisticTry.GameState].StealthStatistic, newStatisticTry.StealthStatistic);
                    break;
                case StatisticTriggerType.Ranged:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].RangedStatistic, authenticatedStatistics[newStatisticTry.GameState].RangedStatistic, newStatisticTry.RangedStatistic);
                    break;
                case StatisticTriggerType.Melee:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].MeleeStatistic, authenticatedStatistics[newStatisticTry.GameState].MeleeStatistic, newStatisticTry.MeleeStatistic);
                    break;
                case StatisticTriggerType.StrikeCounter:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].StrikeCounterStatistic, authenticatedStatistics[newStatisticTry.GameState].StrikeCounterStatistic, newStatisticTry.StrikeCounterStatistic);
                    break;
                case StatisticTriggerType.Blade:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].BladeStatistic, authenticatedStatistics[newStatisticTry.GameState].BladeStatistic, newStatisticTry.BladeStatistic);
                    break;
                case StatisticTriggerType.Blunt:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].BluntStatistic, authenticatedStatistics[newStatisticTry.GameState].BluntStatistic, newStatisticTry.BluntStatistic);
                    break;
                case StatisticTriggerType.Pole:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].PoleStatistic, authenticatedStatistics[newStatisticTry.GameState].PoleStatistic, newStatisticTry.PoleStatistic);
                    break;
                case StatisticTriggerType.Dodge:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].DodgeStatistic, authenticatedStatistics[newStatisticTry.GameState].DodgeStatistic, newStatisticTry.DodgeStatistic);
                    break;
                case StatisticTriggerType.TimeTrial:
                    xpReward = StatisticData.CrossStatisticsData(basisStatistics[newStatisticTry.GameState].TimeTrialStatistic, authenticatedStatistics[newStatisticTry.GameState].TimeTrialStatistic, newStatisticTry.TimeTrialStatistic);
                    break;
                // Zero XP is still passed through CalculateLevelXp below, which leaves it at zero.
                default:
                    xpReward = 0;
                    break;
            }
            return CalculateLevelXp(xpReward);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Divides XP by the power base raised to the number of levels the captured player level
    /// exceeds the state's challenge rating. Example with base 2, challenge rating 5 and level 7:
    /// the difference is 2, so 100 XP becomes 100 / 4 = 25. At or below the challenge rating the XP
    /// is returned unchanged, with no bonus for being under-levelled. It assumes a started try
    /// whose state has targets, because it indexes basisStatistics without a check.
    /// </summary>
    public float CalculateLevelXp(float xp)
    {
        float result = xp;

        if (newStatisticTryPlayerLevel > basisStatistics[newStatisticTry.GameState].ChallengeRating)
        {
            result = result / Mathf.Pow(xpReductionPowerBase, newStatisticTryPlayerLevel - basisStatistics[newStatisticTry.GameState].ChallengeRating);
        }

        return result;
    }

    /// <summary>
    /// Percentage for the current try, using the level captured at try start rather than the
    /// player's present level.
    /// </summary>
    public int CalculateNewTryXpAjustmentPercent()
    {
        return CalculateXpAjustmentPercent(newStatisticTry.GameState, newStatisticTryPlayerLevel);
    }

    /// <summary>
    /// Same reduction as CalculateLevelXp, expressed as a whole percentage of full XP. Example with
    /// base 2, challenge rating 4 and level 6: 100 / 2^2 = 25. Any level at or below the rating
    /// gives 100. The state must have targets, since basisStatistics is indexed directly.
    /// </summary>
    public int CalculateXpAjustmentPercent(GameState.STATE state, int playerLevel)
    {
        if (playerLevel > basisStatistics[state].ChallengeRating)
        {

            return Mathf.RoundToInt(100 / Mathf.Pow(xpReductionPowerBase, playerLevel - basisStatistics[state].ChallengeRating));
        }

        return 100;
    }

    /// <summary>
    /// Lets callers skip statistics handling for states without authored targets.
    /// </summary>
    public bool HasGameStateStatistics(GameState.STATE state)
    {
        return basisStatistics.ContainsKey(state);
    }

    /// <summary>
    /// Awards every end-of-level bonus whose condition holds, each through TriggerStatistic so it
    /// is scaled by player level. The guard uses GameState.state, while TriggerStatistic looks up
    /// newStatisticTry.GameState, so both are expected to name the same state.
    /// </summary>
    public void TriggerStatisticsOnLevelComplete()
    {
        if (Instance.BasisStatistics.ContainsKey(GameState.state))
        {
            PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.LevelCompleted));

            if (PlayerComponent.Instance.IsFlawless)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Flawless));
            }
            if (!PlayerComponent.Instance.AlreadySeenByEnemy)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Stealth));
            }
            // Ranged is rewarded when no melee attack happened, and Melee, just below, when no
            // ranged attack happened. A level finished without any attack earns both.
            if (!PlayerComponent.Instance.AlreadyAttackedWithMeleeWeapon)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Ranged));
            }
            if (!PlayerComponent.Instance.AlreadyAttackedWithRangedWeapon)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Melee));
            }
            // Blade is rewarded when no melee weapon other than a blade was used. Blunt and Pole
            // below follow the same pattern, so a level without melee attacks earns all three.
            if (!PlayerComponent.Instance.AlreadyAttackedWithNoBladeMeleeWeapon)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Blade));
            }
            if (!PlayerComponent.Instance.AlreadyAttackedWithNoBluntMeleeWeapon)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Blunt));
            }
            if (!PlayerComponent.Instance.AlreadyAttackedWithNoPoleMeleeWeapon)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Pole));
            }
            if (!PlayerComponent.Instance.AlreadyUsedDodge)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.Dodge));
            }
            // The comparison is strict: gameplay time equal to the authored LevelTimeTrial does
            // not earn the bonus.
            if (Instance.BasisStatistics[GameState.state].LevelTimeTrial > GameManager.Instance.GameplayTime)
            {
                PlayerComponent.Instance.GainXp(TriggerStatistic(StatisticTriggerType.TimeTrial));
            }

            // The one-time bonus is granted as authored, not through CalculateLevelXp, so it is
            // never reduced by player level.
            if (CheckOneTimeBonusXp())
            {
                PlayerComponent.Instance.GainXp(Instance.BasisStatistics[GameState.state].XpBonus);

            }
        }
    }

    /// <summary>
    /// True only when the current state has a world map point that has never been replayed (Replay
    /// is 0) and the state's targets define a positive XpBonus. A null map point yields false
    /// before the other checks run.
    /// </summary>
    public bool CheckOneTimeBonusXp()
    {
        bool result = false;
        if (WorldMapManager.Instance.MapPoints[GameState.state] != null)
        {
            if (basisStatistics.ContainsKey(GameState.state) && WorldMapManager.Instance.MapPoints[GameState.state].Replay == 0 && basisStatistics[GameState.state].XpBonus > 0)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Reports whether the try has matched the target count for the category chosen as this state's
    /// first-star condition. It returns false when no try has started or the state has no targets.
    /// </summary>
    public bool FirstStarReached()
    {
        if (newStatisticTry != null)
        {
            if (basisStatistics.ContainsKey(newStatisticTry.GameState))
            {
                var result = false;
                // The star is reached only on exact equality. For example, if the unlock statistic
                // is Secret and the targets list 3 secrets, the try's SecretStatistic.Count must
                // be exactly 3.
                switch (basisStatistics[newStatisticTry.GameState].FirstStarUnlockStatistic)
                {
                    case StatisticTriggerType.Enemy:
                        result = newStatisticTry.EnemyStatistic.Count == basisStatistics[newStatisticTry.GameState].EnemyStatistic.Count;
                        break;
                    case StatisticTriggerType.Hazard:
                        result = newStatisticTry.HazardStatistic.Count == basisStatistics[newStatisticTry.GameState].HazardStatistic.Count;
                        break;
                    case StatisticTriggerType.Secret:
                        result = newStatisticTry.SecretStatistic.Count == basisStatistics[newStatisticTry.GameState].SecretStatistic.Count;
                        break;
                    case StatisticTriggerType.LevelCompleted:
                        result = newStatisticTry.LevelCompletedStatistic.Count == basisStatistics[newStatisticTry.GameState].LevelCompletedStatistic.Count;
                        break;
                    case StatisticTriggerType.Boss:
                        result = newStatisticTry.BossStatistic.Count == basisStatistics[newStatisticTry.GameState].BossStatistic.Count;
                        break;
                    case StatisticTriggerType.Flawless:
                        result = newStatisticTry.FlawlessStatistic.Count == basisStatistics[newStatisticTry.GameState].FlawlessStatistic.Count;
                        break;
                    case StatisticTriggerType.Stealth:
                        result = newStatisticTry.StealthStatistic.Count == basisStatistics[newStatisticTry.GameState].StealthStatistic.Count;
                        break;
                    case StatisticTriggerType.Ranged:
                        result = newStatisticTry.RangedStatistic.Count == basisStatistics[newStatisticTry.GameState].RangedStatistic.Count;
                        break;
                    case StatisticTriggerType.Melee:
                        result = newStatisticTry.MeleeStatistic.Count == basisStatistics[newStatisticTry.GameState].MeleeStatistic.Count;
                        break;
                    case StatisticTriggerType.StrikeCounter:
                        result = newStatisticTry.StrikeCounterStatistic.Count == basisStatistics[newStatisticTry.GameState].StrikeCounterStatistic.Count;
                        break;
                    case StatisticTriggerType.Destroy:
                        result = newStatisticTry.DestroyStatistic.Count == basisStatistics[newStatisticTry.GameState].DestroyStatistic.Count;
                        break;
                    case StatisticTriggerType.Rescue:
                        result = newStatisticTry.RescueStatistic.Count == basisStatistics[newStatisticTry.GameState].RescueStatistic.Count;
                        break;
                    case StatisticTriggerType.Collect:
                        result = newStatisticTry.CollectStatistic.Count == basisStatistics[newStatisticTry.GameState].CollectStatistic.Count;
                        break;
                    case StatisticTriggerType.Blade:
                        result = newStatisticTry.BladeStatistic.Count == basisStatistics[newStatisticTry.GameState].BladeStatistic.Count;
                        break;
                    case StatisticTriggerType.Blunt:
                        result = newStatisticTry.BluntStatistic.Count == basisStatistics[newStatisticTry.GameState].BluntStatistic.Count;
                        break;
                    case StatisticTriggerType.Pole:
                        result = newStatisticTry.PoleStatistic.Count == basisStatistics[newStatisticTry.GameState].PoleStatistic.Count;
                        break;
                    case StatisticTriggerType.Dodge:
                        result = newStatisticTry.DodgeStatistic.Count == basisStatistics[newStatisticTry.GameState].DodgeStatistic.Count;
                        break;
                    case StatisticTriggerType.TimeTrial:
                        result = newStatisticTry.TimeTrialStatistic.Count == basisStatistics[newStatisticTry.GameState].TimeTrialStatistic.Count;
                        break;
                    default:
                        result = false;
                        break;
                }
                return result;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Same comparison as FirstStarReached, driven by the state's SecondStarUnlockStatistic
    /// instead.
    /// </summary>
    public bool SecondStarReached()
    {
        if (newStatisticTry != null)
        {
            if (basisStatistics.ContainsKey(newStatisticTry.GameState))
            {
                var result = false;
                switch (basisStatistics[newStatisticTry.GameState].SecondStarUnlockStatistic)
                {
                    case StatisticTriggerType.Enemy:
                        result = newStatisticTry.EnemyStatistic.Count == basisStatistics[newStatisticTry.GameState].EnemyStatistic.Count;
                        break;
                    case StatisticTriggerType.Hazard:
                        result = newStatisticTry.HazardStatistic.Count == basisStatistics[newStatisticTry.GameState].HazardStatistic.Count;
                        break;
                    case StatisticTriggerType.Secret:
                        result = newStatisticTry.SecretStatistic.Count == basisStatistics[newStatisticTry.GameState].SecretStatistic.Count;
                        break;
                    case StatisticTriggerType.LevelCompleted:
                        result = newStatisticTry.LevelCompletedStatistic.Count == basisStatistics[newStatisticTry.GameState].LevelCompletedStatistic.Count;
                        break;
                    case StatisticTriggerType.Boss:
                        result = newStatisticTry.BossStatistic.Count == basisStatistics[newStatisticTry.GameState].BossStatistic.Count;
                        break;
                    case StatisticTriggerType.Flawless:
                        result = newStatisticTry.FlawlessStatistic.Count == basisStatistics[newStatisticTry.GameState].FlawlessStatistic.Count;
                        break;
                    case StatisticTriggerType.Stealth:
                        result = newStatisticTry.StealthStatistic.Count == basisStatistics[newStatisticTry.GameState].StealthStatistic.Count;
                        break;
                    case StatisticTriggerType.Ranged:
                        result = newStatisticTry.RangedStatistic.Count == basisStatistics[newStatisticTry.GameState].RangedStatistic.Count;
                        break;
                    case StatisticTriggerType.Melee:
                        result = newStatisticTry.MeleeStatistic.Count == basisStatistics[newStatisticTry.GameState].MeleeStatistic.Count;
                        break;
                    case StatisticTriggerType.StrikeCounter:
                        result = newStatisticTry.StrikeCounterStatistic.Count == basisStatistics[newStatisticTry.GameState].StrikeCounterStatistic.Count;
                        break;
                    case StatisticTriggerType.Destroy:
                        result = newStatisticTry.DestroyStatistic.Count == basisStatistics[newStatisticTry.GameState].DestroyStatistic.Count;
                        break;
                    case StatisticTriggerType.Rescue:
                        result = newStatisticTry.RescueStatistic.Count == basisStatistics[newStatisticTry.GameState].RescueStatistic.Count;
                        break;
                    case StatisticTriggerType.Collect:
                        result = newStatisticTry.CollectStatistic.Count == basisStatistics[newStatisticTry.GameState].CollectStatistic.Count;
                        break;
                    case StatisticTriggerType.Blade:
                        result = newStatisticTry.BladeStatistic.Count == basisStatistics[newStatisticTry.GameState].BladeStatistic.Count;
                        break;
                    case StatisticTriggerType.Blunt:
                        result = newStatisticTry.BluntStatistic.Count == basisStatistics[newStatisticTry.GameState].BluntStatistic.Count;
                        break;
                    case StatisticTriggerType.Pole:
                        result = newStatisticTry.PoleStatistic.Count == basisStatistics[newStatisticTry.GameState].PoleStatistic.Count;
                        break;
                    case StatisticTriggerType.Dodge:
                        result = newStatisticTry.DodgeStatistic.Count == basisStatistics[newStatisticTry.GameState].DodgeStatistic.Count;
                        break;
                    case StatisticTriggerType.TimeTrial:
                        result = newStatisticTry.TimeTrialStatistic.Count == basisStatistics[newStatisticTry.GameState].TimeTrialStatistic.Count;
                        break;
                    default:
                        result = false;
                        break;
                }
                return result;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Same comparison as FirstStarReached, driven by the state's ThirdStarUnlockStatistic instead.
    /// </summary>
    public bool ThirdStarReached()
    {
        if (newStatisticTry != null)
        {
            if (basisStatistics.ContainsKey(newStatisticTry.GameState))
            {
                var result = false;
                switch (basisStatistics[newStatisticTry.GameState].ThirdStarUnlockStatistic)
                {
                    case StatisticTriggerType.Enemy:
                        result = newStatisticTry.EnemyStatistic.Count == basisStatistics[newStatisticTry.GameState].EnemyStatistic.Count;
                        break;
                    case StatisticTriggerType.Hazard:
                        result = newStatisticTry.HazardStatistic.Count == basisStatistics[newStatisticTry.GameState].HazardStatistic.Count;
                        break;
                    case StatisticTriggerType.Secret:
                        result = newStatisticTry.SecretStatistic.Count == basisStatistics[newStatisticTry.GameState].SecretStatistic.Count;
                        break;
                    case StatisticTriggerType.LevelCompleted:
                        result = newStatisticTry.LevelCompletedStatistic.Count == basisStatistics[newStatisticTry.GameState].LevelCompletedStatistic.Count;
                        break;
                    case StatisticTriggerType.Boss:
                        result = newStatisticTry.BossStatistic.Count == basisStatistics[newStatisticTry.GameState].BossStatistic.Count;
                        break;
                    case StatisticTriggerType.Flawless:
                        result = newStatisticTry.FlawlessStatistic.Count == basisStatistics[newStatisticTry.GameState].FlawlessStatistic.Count;
                        break;
                    case StatisticTriggerType.Stealth:
                        result = newStatisticTry.StealthStatistic.Count == basisStatistics[newStatisticTry.GameState].StealthStatistic.Count;
                        break;
                    case StatisticTriggerType.Ranged:
                        result = newStatisticTry.RangedStatistic.Count == basisStatistics[newStatisticTry.GameState].RangedStatistic.Count;
                        break;
                    case StatisticTriggerType.Melee:
                        result = newStatisticTry.MeleeStatistic.Count == basisStatistics[newStatisticTry.GameState].MeleeStatistic.Count;
                        break;
                    case StatisticTriggerType.StrikeCounter:
                        result = newStatisticTry.StrikeCounterStatistic.Count == basisStatistics[newStatisticTry.GameState].StrikeCounterStatistic.Count;
                        break;
                    case StatisticTriggerType.Destroy:
                        result = newStatisticTry.DestroyStatistic.Count == basisStatistics[newStatisticTry.GameState].DestroyStatistic.Count;
                        break;
                    case StatisticTriggerType.Rescue:
                        result = newStatisticTry.RescueStatistic.Count == basisStatistics[newStatisticTry.GameState].RescueStatistic.Count;
                        break;
                    case StatisticTriggerType.Collect:
                        result = newStatisticTry.CollectStatistic.Count == basisStatistics[newStatisticTry.GameState].CollectStatistic.Count;
                        break;
                    case StatisticTriggerType.Blade:
                        result = newStatisticTry.BladeStatistic.Count == basisStatistics[newStatisticTry.GameState].BladeStatistic.Count;
                        break;
                    case StatisticTriggerType.Blunt:
                        result = newStatisticTry.BluntStatistic.Count == basisStatistics[newStatisticTry.GameState].BluntStatistic.Count;
                        break;
                    case StatisticTriggerType.Pole:
                        result = newStatisticTry.PoleStatistic.Count == basisStatistics[newStatisticTry.GameState].PoleStatistic.Count;
                        break;
                    case StatisticTriggerType.Dodge:
                        result = newStatisticTry.DodgeStatistic.Count == basisStatistics[newStatisticTry.GameState].DodgeStatistic.Count;
                        break;
                    case StatisticTriggerType.TimeTrial:
                        result = newStatisticTry.TimeTrialStatistic.Count == basisStatistics[newStatisticTry.GameState].TimeTrialStatistic.Count;
                        break;
                    default:
                        result = false;
                        break;
                }
                return result;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the saved statistics from loaded data on every load, dropping whatever was held
    /// before. Missing data (null PlayerStatistics) yields an empty dictionary, and two saved
    /// entries with the same GameState make Dictionary.Add throw.
    /// </summary>
    private void StateDataLoaded(PersistenceStateData data)
    {
        authenticatedStatistics = new Dictionary<GameState.STATE, GameStateStatistics>();

        if (data.PlayerStatistics != null)
        {
            for (int i = 0; i < data.PlayerStatistics.Length; i++)
            {
                authenticatedStatistics.Add(data.PlayerStatistics[i].GameState, data.PlayerStatistics[i]);
            }
        }
    }

    /// <summary>
    /// Runs once loading completes, so the first try starts only after authenticatedStatistics
    /// exists.
    /// </summary>
    private void OnStateDataLoadFinish()
    {
        StartNewStatisticTry(GameState.currentState);
    }

    /// <summary>
    /// Flattens the saved statistics into the save array. Each entry keeps its own GameState, which
    /// is what StateDataLoaded uses to rebuild the dictionary keys on the next load.
    /// </summary>
    private void WillSaveStateData(PersistenceStateData data)
    {
        // Sized to the dictionary count so each slot is filled exactly once by the loop below. The
        // order follows dictionary enumeration and carries no meaning.
        data.PlayerStatistics = new GameStateStatistics[authenticatedStatistics.Count];
        int i = 0;
        foreach (KeyValuePair<GameState.STATE, GameStateStatistics> statisticResult in authenticatedStatistics)
        {
            data.PlayerStatistics[i++] = statisticResult.Value;
        }
    }
}
