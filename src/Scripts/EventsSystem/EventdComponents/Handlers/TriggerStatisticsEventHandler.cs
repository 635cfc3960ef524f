/*
 * Fires a configured statistic through StatisticsManager whenever its EventsManager event fires,
 * with the same behavior for the normal and the immediate callback. Callbacks are registered in
 * Awake, if EventsManager exists then, and removed in OnDestroy.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Handlers/TriggerStatisticsEventHandler")]
    public class TriggerStatisticsEventHandler : MonoBehaviour, IEventHandler
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private StatisticsManager.StatisticTriggerType statisticToTrigger;

        /// <summary>
        /// The public setter lets other code change which statistic fires, and TriggerStatistics
        /// reads this property, so a change applies to the next event.
        /// </summary>
        public StatisticsManager.StatisticTriggerType StatisticToTrigger{get{return statisticToTrigger;}set{statisticToTrigger = value;}}

#region Unity_Callbacks
        public void Awake()
        {
            RegisterCallbackActions();
        }

        public void OnDestroy()
        {
            UnregisterCallbackActions();
        }
#endregion

#region IEventHandler_Fun
        public void RegisterCallbackActions()
        {
            if(EventsManager.Instance != null)
                EventsManager.Instance.RegisterCallbackActionsFor(eventId, EventTriggeredAction, EventTriggeredImmediateAction);
        }

        public void UnregisterCallbackActions()
        {
            if(EventsManager.Instance != null)
                EventsManager.Instance.UnregisterCallbackActionsFor(eventId, EventTriggeredAction, EventTriggeredImmediateAction);
        }

        public void EventTriggeredAction()
        {
            TriggerStatistics();
        }

        public void EventTriggeredImmediateAction()
        {
            TriggerStatistics();
        }
#endregion

        private void TriggerStatistics()
        {
            // StatisticsManager.Instance must exist when the event fires.
            StatisticsManager.Instance.TriggerStatistic(StatisticToTrigger);
        }
    }
}
