/*
 * Fires an EventsManager event whenever the observed backpack receives a quest item whose id
 * matches the configured one, optionally activating the event first.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/ReceivedQuestItemEventTrigger")]
    public class ReceivedQuestItemEventTrigger : MonoBehaviour, IEventTrigger
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private bool activate;
        [SerializeField]
        private string questItemId;
        [SerializeField]
        private Backpack backpackToObserve;

        public void Start()
        {
            // With no backpack assigned, no subscription is made and the trigger stays idle.
            if(backpackToObserve != null)
                backpackToObserve.OnReceivedQuestItem += ReceivedQuestItem;
        }

        private void ReceivedQuestItem(Item item)
        {
            // The ids are compared with exact, case-sensitive string equality, and every matching
            // item received fires the event again.
            if(item.ItemData.Id == questItemId)
            {
                if(activate)
                    ActivateEvent();
                TriggerEvent();
            }
        }

        public void ActivateEvent()
        {
            EventsManager.Instance.ActivateEvent(eventId);
        }

        public void TriggerEvent()
        {
            EventsManager.Instance.TriggerEvent(eventId);
        }
    }
}
