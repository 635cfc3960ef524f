/*
 * Holds the level formulas: the total XP each level needs, and the health, ki and attack power a
 * character has at its level. UpgradePlayer raises the player one level at a time while the XP
 * allows, granting points and refilling stats at each step. Awake registers the first instance as
 * the shared one.
 */
using UnityEngine;

public class ProgressionManager : MonoBehaviour
{
    private static ProgressionManager instance;

    [Header("XP")]
    [SerializeField] private float xpForSecondLevel = 100f;
    [SerializeField] private float xpGrowthExponent = 1.5f;

    [Header("Stats at level 1 and gained each level")]
    [SerializeField] private float baseHealth = 100f;
    [SerializeField] private float healthPerLevel = 10f;
    [SerializeField] private float baseKi = 100f;
    [SerializeField] private float kiPerLevel = 10f;
    [SerializeField] private float baseAttackPower = 60f;
    [SerializeField] private float attackPowerPerLevel = 5f;

    [Header("Points the player gets each level-up")]
    [SerializeField] private int powerPointsPerLevel = 1;
    [SerializeField] private int skillPointsPerLevel = 1;

    public static ProgressionManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[ProgressionManager] ProgressionManager has multiple instances and it should have only one.", this);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    // Total XP a character must have gathered to be at this level (0 for level 1).
    public int CalculateXpRequiredForLevel(int level)
    {
        if (level <= 1)
        {
            return 0;
        }

        // E.g. with the defaults, level 3 needs round(100 * 2^1.5) = 283 XP and level 5 needs 100
        // * 4^1.5 = 800.
        return Mathf.RoundToInt(xpForSecondLevel * Mathf.Pow(level - 1, xpGrowthExponent));
    }

    public void SetupCharacterByLevel(CharacterComponent character)
    {
        // Levels above the first; a level of 1 or below gains nothing.
        int levelsGained = Mathf.Max(0, character.GetLevel() - 1);

        character.TotalHealth = baseHealth + healthPerLevel * levelsGained;
        character.TotalKi = baseKi + kiPerLevel * levelsGained;
        character.AttackPower = baseAttackPower + attackPowerPerLevel * levelsGained;
        // Health and ki are refilled to the new totals, so this call also heals the character.
        character.SetHealth(character.TotalHealth);
        character.SetKi(character.TotalKi);
    }

    public bool PlayerCanUpgrade(PlayerComponent player)
    {
        // Compares the XP with the total needed for the next level, not with the gap from the
        // current level.
        return player.GetXp() >= CalculateXpRequiredForLevel(player.GetLevel() + 1);
    }

    public void UpgradePlayer(PlayerComponent player)
    {
        // Loops so that a large gain can pass several levels, e.g. 800 XP clears the totals for
        // levels 2 to 5 (100, 283, 520, 800) but not level 6 (1118).
        while (PlayerCanUpgrade(player))
        {
            player.UpLevel();
            player.PowerPoints += powerPointsPerLevel;
            player.SkillPoints += skillPointsPerLevel;
            SetupCharacterByLevel(player);
            Debug.Log("[ProgressionManager] Player reached level " + player.GetLevel(), this);
        }
    }
}
