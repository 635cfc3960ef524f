/*
 * Keeps one level's progress record as Unity-serialized fields: the game state it belongs to, a
 * level number, an XP bonus, three star conditions, each a trigger type paired with a text, a
 * time-trial value, a stored base XP total and eighteen StatisticData counters grouped by how they
 * get filled. The constructor allocates every counter, and both methods read Count and XpUnit of
 * each counter without null checks. CloneGameStateStatistics copies values into a fresh record's
 * own counters, so the copy is detached from the source. TotalGameStateXpGainOnNewTry sums
 * per-counter XP gains between a basis record and a new try and converts that sum through
 * StatisticsManager.
 */
using System;
using UnityEngine;

[Serializable]
public class GameStateStatistics
{
    [SerializeField]
    private GameState.STATE gameState;

    [SerializeField]
    private int gameLevel = 1;

    [SerializeField]
    private int xpBonus;

    /// <summary>
    /// The three trigger types pair by position with firstStarText, secondStarText and
    /// thirdStarText; this class only stores them and does not evaluate them.
    /// </summary>
    [SerializeField]
    private StatisticsManager.StatisticTriggerType firstStarUnlockStatistic;

    [SerializeField]
    private StatisticsManager.StatisticTriggerType secondStarUnlockStatistic;

    [SerializeField]
    private StatisticsManager.StatisticTriggerType thirdStarUnlockStatistic;

    [SerializeField]
    private string firstStarText;

    [SerializeField]
    private string secondStarText;

    [SerializeField]
    private string thirdStarText;

    [SerializeField]
    private float levelTimeTrial;

    /// <summary>
    /// Holds whatever the Total setter last assigned; nothing in this class computes it from the
    /// counters.
    /// </summary>
    [SerializeField]
    [Header("Total Base Xp")]
    [Disable]
    [Space(2)]
    private int total;

    // ############### Statistics ################

    // Automatic Counting Statistics:
    [SerializeField]
    [Space(2)]
    [Header("Automatic Counter Statistics")]
    private StatisticData enemyStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData hazardStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData secretStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData bossStatistic;

    // ################# Custom statistics

    [SerializeField]
    [Header("Custom Statistics")]
    [Space(2)]
    private StatisticData destroyStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData rescueStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData collectStatistic;

    // ################# Configurable Counter Statistics

    [SerializeField]
    [Space(2)]
    [Header("Configurable(Inspector) Counter Statistics")]
    private StatisticData levelCompletedStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData flawlessStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData stealthStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData rangedStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData meleeStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData bladeStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData bluntStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData poleStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData dodgeStatistic;

    [SerializeField]
    [Space(2)]
    private StatisticData timeTrialStatistic;

    /// <summary>
    /// TotalGameStateXpGainOnNewTry still adds this counter's gain like the others whenever its
    /// basis Count is above zero.
    /// </summary>
    [SerializeField]
    [Space(2)]
    [Header("Configurable Counter, not contabilized in the total visualization")]
    private StatisticData strikeCounterStatistic;

    #region Constructors

    /// <summary>
    /// Gives a new instance a separate StatisticData object for each counter, so every
    /// StatisticData property returns a usable object straight away. If a setter later assigns
    /// null, CloneGameStateStatistics and TotalGameStateXpGainOnNewTry throw NullReferenceException
    /// when they reach that counter.
    /// </summary>
    public GameStateStatistics()
    {
        this.enemyStatistic = new StatisticData();
        this.hazardStatistic = new StatisticData();
        this.secretStatistic = new StatisticData();
        this.bossStatistic = new StatisticData();
        this.destroyStatistic = new StatisticData();
        this.rescueStatistic = new StatisticData();
        this.collectStatistic = new StatisticData();
        this.levelCompletedStatistic = new StatisticData();
        this.flawlessStatistic = new StatisticData();
        this.stealthStatistic = new StatisticData();
        this.rangedStatistic = new StatisticData();
        this.meleeStatistic = new StatisticData();
        this.strikeCounterStatistic = new StatisticData();
        this.bladeStatistic = new StatisticData();
        this.bluntStatistic = new StatisticData();
        this.poleStatistic = new StatisticData();
        this.dodgeStatistic = new StatisticData();
        this.timeTrialStatistic = new StatisticData();
    }

    #endregion Constructors

    #region Properties

    public GameState.STATE GameState
    {
        set { this.gameState = value; }
        get { return this.gameState; }
    }

    /// <summary>
    /// Carried over by CloneGameStateStatistics, but TotalGameStateXpGainOnNewTry never reads it
    /// and works from the counters instead.
    /// </summary>
    public int Total
    {
        set { this.total = value; }
        get { return this.total; }
    }

    public StatisticsManager.StatisticTriggerType FirstStarUnlockStatistic
    {
        set { this.firstStarUnlockStatistic = value; }
        get { return this.firstStarUnlockStatistic; }
    }

    public StatisticsManager.StatisticTriggerType SecondStarUnlockStatistic
    {
        set { this.secondStarUnlockStatistic = value; }
        get { return this.secondStarUnlockStatistic; }
    }

    public StatisticsManager.StatisticTriggerType ThirdStarUnlockStatistic
    {
        set { this.thirdStarUnlockStatistic = value; }
        get { return this.thirdStarUnlockStatistic; }
    }

    /// <summary>
    /// The getter hands out the stored StatisticData object itself, so writing Count or XpUnit
    /// through it changes this record. CloneGameStateStatistics relies on this to fill the clone's
    /// counters, and the same holds for every StatisticData property below.
    /// </summary>
    public StatisticData EnemyStatistic
    {
        set { this.enemyStatistic = value; }
        get { return this.enemyStatistic; }
    }

    public StatisticData HazardStatistic
    {
        set { this.hazardStatistic = value; }
        get { return this.hazardStatistic; }
    }

    public StatisticData SecretStatistic
    {
        set { this.secretStatistic = value; }
        get { return this.secretStatistic; }
    }

    public StatisticData LevelCompletedStatistic
    {
        set { this.levelCompletedStatistic = value; }
        get { return this.levelCompletedStatistic; }
    }

    public StatisticData BossStatistic
    {
        set { this.bossStatistic = value; }
        get { return this.bossStatistic; }
    }

    public StatisticData DestroyStatistic
    {
        set { this.destroyStatistic = value; }
        get { return this.destroyStatistic; }
    }

    public StatisticData RescueStatistic
    {
        set { this.rescueStatistic = value; }
        get { return this.rescueStatistic; }
    }

    public StatisticData CollectStatistic
    {
        set { this.collectStatistic = value; }
        get { return this.collectStatistic; }
    }

    public StatisticData FlawlessStatistic
    {
        set { this.flawlessStatistic = value; }
        get { return this.flawlessStatistic; }
    }

    public StatisticData StealthStatistic
    {
        set { this.stealthStatistic = value; }
        get { return this.stealthStatistic; }
    }

    public StatisticData RangedStatistic
    {
        set { this.rangedStatistic = value; }
        get { return this.rangedStatistic; }
    }

    public StatisticData MeleeStatistic
    {
        set { this.meleeStatistic = value; }
        get { return this.meleeStatistic; }
    }

    public StatisticData StrikeCounterStatistic
    {
        set { this.strikeCounterStatistic = value; }
        get { return this.strikeCounterStatistic; }
    }

    /// <summary>
    /// Half the level rounded down: level 1 gives 0, level 5 gives floor(2.5) = 2, level 6 gives 3.
    /// Dividing by 2f keeps the fraction, so FloorToInt rounds toward negative infinity: level -3
    /// gives -2, where integer division would give -1.
    /// </summary>
    public int ChallengeRating
    {
        get { return Mathf.FloorToInt(gameLevel / 2f); }
    }

    public int GameLevel
    {
        get { return gameLevel; }
        set { gameLevel = value; }
    }

    public string FirstStarText
    {
        get { return firstStarText; }
        set { firstStarText = value; }
    }

    public string SecondStarText
    {
        get { return secondStarText; }
        set { secondStarText = value; }
    }

    public string ThirdStarText
    {
        get { return thirdStarText; }
        set { thirdStarText = value; }
    }

    public StatisticData BladeStatistic
    {
        set { bladeStatistic = value; }
        get { return bladeStatistic; }
    }

    public StatisticData BluntStatistic
    {
        set { bluntStatistic = value; }
        get { return bluntStatistic; }
    }

    public StatisticData PoleStatistic
    {
        set { poleStatistic = value; }
        get { return poleStatistic; }
    }

    public StatisticData DodgeStatistic
    {
        set { dodgeStatistic = value; }
        get { return dodgeStatistic; }
    }

    public StatisticData TimeTrialStatistic
    {
        set { timeTrialStatistic = value; }
        get { return timeTrialStatistic; }
    }

    public float LevelTimeTrial
    {
        set { levelTimeTrial = value; }
        get { return levelTimeTrial; }
    }

    public int XpBonus
    {
        get { return xpBonus; }
        set { xpBonus = value; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// The new record's constructor supplies fresh counters, and the game state, level, total and
    /// each counter's Count and XpUnit are then copied into them. Values are copied rather than
    /// references, so later counting on either record leaves the other unchanged. Only the fields
    /// assigned below reach the clone.
    /// </summary>
    public GameStateStatistics CloneGameStateStatistics()
    {
        GameStateStatistics cloned = new GameStateStatistics();

        cloned.GameState = this.gameState;
        cloned.GameLevel = this.gameLevel;
        cloned.Total = this.total;

        cloned.EnemyStatistic.Count = this.enemyStatistic.Count;
        cloned.EnemyStatistic.XpUnit = this.enemyStatistic.XpUnit;

        cloned.HazardStatistic.Count = this.hazardStatistic.Count;
        cloned.HazardStatistic.XpUnit = this.hazardStatistic.XpUnit;

        cloned.SecretStatistic.Count = this.secretStatistic.Count;
        cloned.SecretStatistic.XpUnit = this.secretStatistic.XpUnit;

        cloned.LevelCompletedStatistic.Count = this.levelCompletedStatistic.Count;
        cloned.LevelCompletedStatistic.XpUnit = this.levelCompletedStatistic.XpUnit;

        cloned.BossStatistic.Count = this.bossStatistic.Count;
        cloned.BossStatistic.XpUnit = this.bossStatistic.XpUnit;

        cloned.DestroyStatistic.Count = this.destroyStatistic.Count;
        cloned.DestroyStatistic.XpUnit = this.destroyStatistic.XpUnit;

        cloned.RescueStatistic.Count = this.rescueStatistic.Count;
        cloned.RescueStatistic.XpUnit = this.rescueStatistic.XpUnit;

        cloned.CollectStatistic.Count = this.collectStatistic.Count;
        cloned.CollectStatistic.XpUnit = this.collectStatistic.XpUnit;

        cloned.FlawlessStatistic.Count = this.flawlessStatistic.Count;
        cloned.FlawlessStatistic.XpUnit = this.flawlessStatistic.XpUnit;

        cloned.StealthStatistic.Count = this.stealthStatistic.Count;
        cloned.StealthStatistic.XpUnit = this.stealthStatistic.XpUnit;

        cloned.RangedStatistic.Count = this.rangedStatistic.Count;
        cloned.RangedStatistic.XpUnit = this.rangedStatistic.XpUnit;

        cloned.MeleeStatistic.Count = this.meleeStatistic.Count;
        cloned.MeleeStatistic.XpUnit = this.meleeStatistic.XpUnit;

        cloned.StrikeCounterStatistic.Count = this.strikeCounterStatistic.Count;
        cloned.StrikeCounterStatistic.XpUnit = this.strikeCounterStatistic.XpUnit;

        cloned.BladeStatistic.Count = this.bladeStatistic.Count;
        cloned.BladeStatistic.XpUnit = this.bladeStatistic.XpUnit;

        cloned.BluntStatistic.Count = this.bluntStatistic.Count;
        cloned.BluntStatistic.XpUnit = this.bluntStatistic.XpUnit;

        cloned.PoleStatistic.Count = this.poleStatistic.Count;
        cloned.PoleStatistic.XpUnit = this.poleStatistic.XpUnit;

        cloned.DodgeStatistic.Count = this.dodgeStatistic.Count;
        cloned.DodgeStatistic.XpUnit = this.dodgeStatistic.XpUnit;

        cloned.TimeTrialStatistic.Count = this.timeTrialStatistic.Count;
        cloned.TimeTrialStatistic.XpUnit = this.timeTrialStatistic.XpUnit;

        return cloned;
    }

    /// <summary>
    /// Adds up the XP gained per counter between basis and newTry, then passes the sum to
    /// StatisticsManager.Instance.CalculateLevelXp. A counter contributes only when its basis Count
    /// is above zero; whatever newTry holds for a skipped counter is ignored. Example: if only the
    /// enemy and secret counters have a basis Count above zero, and
    /// StatisticData.TotalGainedXpOnNewTry returns 20 and 5 for them, CalculateLevelXp receives 25.
    /// Both arguments must be non-null and have allocated counters.
    /// </summary>
    public static float TotalGameStateXpGainOnNewTry(GameStateStatistics basis, GameStateStatistics newTry)
    {
        float total = 0;

        if (basis.EnemyStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.EnemyStatistic, newTry.EnemyStatistic);
        }

        if (basis.HazardStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.HazardStatistic, newTry.HazardStatistic);
        }

        if (basis.SecretStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.SecretStatistic, newTry.SecretStatistic);
        }

        if (basis.LevelCompletedStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.LevelCompletedStatistic, newTry.LevelCompletedStatistic);
        }

        if (basis.BossStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.BossStatistic, newTry.BossStatistic);
        }

        if (basis.DestroyStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.DestroyStatistic, newTry.DestroyStatistic);
        }

        if (basis.RescueStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.RescueStatistic, newTry.RescueStatistic);
        }

        if (basis.CollectStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.CollectStatistic, newTry.CollectStatistic);
        }

        if (basis.FlawlessStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.FlawlessStatistic, newTry.FlawlessStatistic);
        }

        if (basis.StealthStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.StealthStatistic, newTry.StealthStatistic);
        }

        if (basis.MeleeStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.MeleeStatistic, newTry.MeleeStatistic);
        }

        if (basis.RangedStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.RangedStatistic, newTry.RangedStatistic);
        }

        // From here on the checks read the basis record's backing fields instead of its
        // properties. The properties return those same objects, so the result does not change.
        if (basis.strikeCounterStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.StrikeCounterStatistic, newTry.StrikeCounterStatistic);
        }

        if (basis.bladeStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.BladeStatistic, newTry.BladeStatistic);
        }

        if (basis.bluntStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.BluntStatistic, newTry.BluntStatistic);
        }

        if (basis.poleStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.PoleStatistic, newTry.PoleStatistic);
        }

        if (basis.dodgeStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.DodgeStatistic, newTry.DodgeStatistic);
        }

        if (basis.timeTrialStatistic.Count > 0)
        {
            total += StatisticData.TotalGainedXpOnNewTry(basis.TimeTrialStatistic, newTry.TimeTrialStatistic);
        }

        // The raw sum is not returned directly; the final value comes from CalculateLevelXp, which
        // requires StatisticsManager.Instance to be set when this runs.
        return StatisticsManager.Instance.CalculateLevelXp(total);
    }

    #endregion Methods
}
