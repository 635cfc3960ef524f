/*
 * Sends a DeltaDNA analytics event when its EventsManager event fires, either normally or
 * immediately. The event name and the name/value pairs come from the inspector. On each firing,
 * the pairs are copied into a fresh dictionary and recorded through DDNA.Instance. Callbacks are
 * registered in Awake, if EventsManager exists then, and removed in OnDestroy.
 */
using DeltaDNA;
using EventsSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Handlers/RecordAnalyticsEventHandler")]
    public class RecordAnalyticsEventHandler : MonoBehaviour, IEventHandler
    {
        /// <summary>
        /// One inspector-editable analytics parameter; its value is sent as a string, not converted
        /// to any other type.
        /// </summary>
        [Serializable]
        private struct EventParameter
        {
            public string name;
            public string value;
        }

        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private string analyticsEventName;
        [SerializeField]
        private EventParameter[] analyticsEventParameters;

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
            ApplyActivationAndDeactivation();
        }

        public void EventTriggeredImmediateAction()
        {
            ApplyActivationAndDeactivation();
        }
#endregion

        private void ApplyActivationAndDeactivation()
        {
            // A new dictionary is built on every firing, so changes to the array in the inspector
            // are picked up each time.
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Dictionary.Add throws on a duplicate key, so two entries with the same name stop the
            // recording.
            for(int i = 0; i < analyticsEventParameters.Length; i++)
            {
                parameters.Add(analyticsEventParameters[i].name, analyticsEventParameters[i].value);
            }

            // With no parameters, the overload without a dictionary is used, so no empty parameter
            // set is sent.
            if(parameters.Count > 0)
                DDNA.Instance.RecordEvent(analyticsEventName, parameters);
            else
                DDNA.Instance.RecordEvent(analyticsEventName);
        }
    }
}
