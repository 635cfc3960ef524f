// One statistic of a level: how many (Count), the XP each one is worth (XpUnit) and its display Name.
using System;
using UnityEngine;

[Serializable]
public class StatisticData
{
    [SerializeField] private string name;
    [SerializeField] private int count;
    [SerializeField] private float xpUnit;

    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public int Count
    {
        get { return count; }
        set { count = value; }
    }

    public float XpUnit
    {
        get { return xpUnit; }
        set { xpUnit = value; }
    }

    // Counts one more on this try; XP is given only when the try beats the player's best (authenticated) count, up to the level's basis count.
    public static float CrossStatisticsData(StatisticData basis, StatisticData authenticated, StatisticData newTry)
    {
        newTry.Count++;

        if (newTry.Count > authenticated.Count && newTry.Count <= basis.Count)
        {
            authenticated.Count = newTry.Count;
            return basis.XpUnit;
        }

        return 0f;
    }

    public static float TotalGainedXpOnNewTry(StatisticData basis, StatisticData newTry)
    {
        return Mathf.Min(newTry.Count, basis.Count) * basis.XpUnit;
    }
}
