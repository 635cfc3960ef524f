/*
 * Removes a quest item with a given id from a backpack and destroys its GameObject when its
 * EventsManager event fires. Both the normal and the immediate callback do the same thing. They
 * are registered with EventsManager in Awake, if it exists then, and removed in OnDestroy.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Handlers/RemoveQuestItemEventHandler")]
    public class RemoveQuestItemEventHandler : MonoBehaviour, IEventHandler
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private string questItemId;
        [SerializeField]
        private Backpack targetBackpack;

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
            RemoveQuestItem();
        }

        public void EventTriggeredImmediateAction()
        {
            RemoveQuestItem();
        }
#endregion

        private void RemoveQuestItem()
        {
            // When no backpack is assigned or the id is empty, the event is ignored and nothing is
            // removed.
            if(targetBackpack != null && !string.IsNullOrEmpty(questItemId))
            {
                // The lookup can return null when the backpack does not hold the id, for example
                // when the item was already removed by an earlier firing.
                Item questItem = targetBackpack.GetQuestItemById(questItemId);

                if(questItem != null)
                {
                    // UnpackQuestItem is called before Destroy, while the item object still
                    // exists.
                    targetBackpack.UnpackQuestItem(questItem);
                    Destroy(questItem.gameObject);
                }
            }
        }
    }
}
