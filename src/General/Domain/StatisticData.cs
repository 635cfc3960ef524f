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

    // Counts one more on this try and keeps the player's best (authenticated) count; each one up to the level's basis count is worth XP on every try, as TotalGainedXpOnNewTry shows.
    public static float CrossStatisticsData(StatisticData basis, StatisticData authenticated, StatisticData newTry)
    {
        newTry.Count++;

        if (newTry.Count > basis.Count)
        {
            return 0f;
        }

        authenticated.Count = Mathf.Max(authenticated.Count, newTry.Count);
        return basis.XpUnit;
    }

    public static float TotalGainedXpOnNewTry(StatisticData basis, StatisticData newTry)
    {
        return Mathf.Min(newTry.Count, basis.Count) * basis.XpUnit;
    }
}
