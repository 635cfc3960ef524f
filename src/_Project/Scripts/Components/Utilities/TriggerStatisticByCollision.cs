/*
 * Fires a statistic once every DestroyOnTriggerEnter found among the children at Awake has
 * activated. It then gives any XP that statistic returns to the player and destroys this object.
 */
using UnityEngine;
using System;

public class TriggerStatisticByCollision : MonoBehaviour
{
    [SerializeField]
    private StatisticsManager.StatisticTriggerType statisticTypeToTrigger;
    private DestroyOnTriggerEnter[] triggers;
    private int activatedCount;

    public StatisticsManager.StatisticTriggerType StatisticTypeToTrigger
    {
        get
        {
            return statisticTypeToTrigger;
        }
        set
        {
            statisticTypeToTrigger = value;
        }
    }

    private void Awake()
    {
        triggers = GetComponentsInChildren<DestroyOnTriggerEnter>();
        Array.ForEach(triggers, element => element.OnActivated += TriggerOnActivated);
    }

    private void TriggerOnActivated(DestroyOnTriggerEnter trigger)
    {
        // Unsubscribing makes each trigger count only once, even if it raises OnActivated again.
        trigger.OnActivated -= TriggerOnActivated;
        ++activatedCount;
        // With three child triggers, the third activation fires the statistic; with none, the
        // handler is never called and nothing fires.
        if (activatedCount >= triggers.Length)
        {
            var xp = StatisticsManager.Instance.TriggerStatistic(StatisticTypeToTrigger);
            if (xp > 0) PlayerController.Instance.getPlayerComponent().GainXp(xp);
            Destroy(gameObject);
        }
    }
}
