/*
 * Waits for CutsceneManager to report that a cutscene has finished, and when the id matches the
 * configured one, optionally activates and then triggers an EventsManager event.
 */
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Triggers/CutsceneEventTrigger")]
    public class CutsceneEventTrigger : MonoBehaviour, IEventTrigger
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private CutsceneManager.CutsceneEnum cutsceneId;
        [SerializeField]
        private bool activate;

#region Unity_Callbacks
        public void Start()
        {
            // The subscription is made only if CutsceneManager exists at Start; otherwise this
            // trigger never fires.
            if(CutsceneManager.Instance != null)
                CutsceneManager.Instance.OnCutsceneFinish += CutsceneOnFinish;
        }
#endregion

        private void CutsceneOnFinish(CutsceneManager.CutsceneEnum id)
        {
            // All finished cutscenes are reported, so the id filter makes only the configured one
            // count, and it counts on each time it finishes.
            if(id == cutsceneId)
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
