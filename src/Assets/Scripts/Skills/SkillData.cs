/*
 * Serializable skill definition filled in the inspector: id, texts, sprite names, a base price,
 * per-level upgrade prices and per-level custom values, all read-only at runtime. The level arrays
 * are indexed by the callers, so their lengths must match maxLevel as the callers expect.
 */
using UnityEngine;

[System.Serializable]
public class SkillData
{
    public enum IdEnum
    {
        DeflectArrows,
        QuickDraw,
        Swimming,
        Lightfooted,
        NimbleLegs
    }

    [SerializeField] private IdEnum id;
    [SerializeField] private string name;
    [SerializeField, Multiline] private string description;
    [SerializeField] private string[] levelDescription;
    [SerializeField] private string activeSpriteName;
    [SerializeField] private string inactiveSpriteName;
    [SerializeField] private int price;
    [SerializeField] private int[] upgradePrice;
    /// <summary>
    /// Defaults to 1 when the inspector leaves it unchanged.
    /// </summary>
    [SerializeField] private int maxLevel = 1;
    [SerializeField] private float[] levelCustomValue;

    public string Name { get { return name; } }
    public string Description { get { return description; } }
    public string[] LevelDescription { get { return levelDescription; } }
    public float[] LevelCustomValue { get { return levelCustomValue; } }

    public IdEnum GetId()
    {
        return id;
    }

    public int GetPrice()
    {
        return price;
    }

    /// <summary>
    /// Indexed by the target level minus one, so toLevel 3 reads upgradePrice[2]. A toLevel of 0,
    /// or one beyond the array's length, throws IndexOutOfRangeException.
    /// </summary>
    public int GetUpgradePrice(int toLevel)
    {
        return upgradePrice[toLevel - 1];
    }

    public int GetMaxLevel()
    {
        return maxLevel;
    }

    public string GetActiveSpriteName()
    {
        return activeSpriteName;
    }

    public string GetInactiveSpriteName()
    {
        return inactiveSpriteName;
    }
}
