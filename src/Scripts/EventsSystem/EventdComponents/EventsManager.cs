/*
 * Keeps one EventData per EventIdEnum value in a single scene-wide instance, lets components
 * attach two callback chains per event, and fires a chain when asked. Active flags are written
 * into PersistenceManager state when it is about to save, and restored from that state when it
 * loads, stored as strings through EnumUtils. On Start, each event already marked active fires
 * only its immediate chain. Listeners that want that startup replay must register before Start
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EventsSystem {

  public class EventsManager : MonoBehaviour {

    private static EventsManager instance;

    private Dictionary<EventIdEnum, EventData> events;

    public static EventsManager Instance {
      get {
        return instance;
      }
    }

    /// <summary>
    /// Only the first instance fills the table and subscribes to persistence; later ones just log a
    /// warning. PersistenceManager.Instance must already be set, because it is used here without a
    /// check.
    /// </summary>
    private void Awake () {
      if (instance == null) {
        instance = this;
        PersistenceManager.Instance.OnWillSaveStateData += WillSaveDataPersistence;
        PersistenceManager.Instance.OnStateDataLoaded += StateDataLoaded;

        // An entry exists for every defined enum value, so the indexer lookups below never miss
        // for a defined id; a value outside the enum would throw KeyNotFoundException.
        var eventIds = (EventIdEnum[])Enum.GetValues (typeof(EventIdEnum));
        events = new Dictionary<EventIdEnum, EventData> (eventIds.Length);
        for (int i = 0; i < eventIds.Length; i++) {
          events.Add (eventIds [i], new EventData { id = eventIds [i] });
        }
      } else {
        Debug.LogWarning ("[EventsManager] EventsManager has multiple instances and it should have only one.", this);
      }
    }

    void Start () {
      foreach (var event_pair in events) {
        if (event_pair.Value.isActive) {
          TriggerEventImediate (event_pair.Key);
        }
      }
    }

    /// <summary>
    /// The persistence unsubscribe runs whether or not this was the live instance; the null check
    /// covers PersistenceManager.Instance already being gone.
    /// </summary>
    public void OnDestroy () {
      if (instance == this) {
        instance = null;
      }
      if (PersistenceManager.Instance != null) {
        PersistenceManager.Instance.OnWillSaveStateData -= WillSaveDataPersistence;
        PersistenceManager.Instance.OnStateDataLoaded -= StateDataLoaded;
      }
    }

    /// <summary>
    /// Null actions are skipped, so a caller can register just one of the two chains. Registering
    /// the same method twice adds it twice, and it then runs twice per trigger.
    /// </summary>
    public void RegisterCallbackActionsFor (EventIdEnum eventId, Action triggerAction, Action triggerImmediateAction) {
      if (triggerAction != null) {
        events [eventId].OnTriggerAction += triggerAction;
      }
      if (triggerImmediateAction != null) {
        events [eventId].OnTriggerImmediateAction += triggerImmediateAction;
      }
    }

    public void UnregisterCallbackActionsFor (EventIdEnum eventId, Action triggerAction, Action triggerImmediateAction) {
      if (triggerAction != null) {
        events [eventId].OnTriggerAction -= triggerAction;
      }
      if (triggerImmediateAction != null) {
        events [eventId].OnTriggerImmediateAction -= triggerImmediateAction;
      }
    }

    public void ActivateEvent (EventIdEnum eventId) {
      events [eventId].isActive = true;
    }

    public void DeactivateEvent (EventIdEnum eventId) {
      events [eventId].isActive = false;
    }

    /// <summary>
    /// Does nothing when no callback is attached. isActive is not consulted, so an inactive event
    /// still fires when triggered.
    /// </summary>
    public void TriggerEvent (EventIdEnum eventId) {
      if (events [eventId].OnTriggerAction != null) {
        events [eventId].OnTriggerAction ();
      }
    }

    public void TriggerEventImediate (EventIdEnum eventId) {
      if (events [eventId].OnTriggerImmediateAction != null) {
        events [eventId].OnTriggerImmediateAction ();
      }
    }

    /// <summary>
    /// Only active events are appended; inactive ones are left out, and StateDataLoaded relies on
    /// that absence to clear them.
    /// </summary>
    private void WillSaveDataPersistence (PersistenceStateData data) {
      foreach (var event_pair in events) {
        if (event_pair.Value.isActive) {
          data.ActiveEvents.Add (EnumUtils.ParseToString (event_pair.Value.id));
        }
      }
    }

    /// <summary>
    /// Every flag is cleared first, so events missing from the saved list end up inactive; then the
    /// listed ones are set. No callbacks fire here.
    /// </summary>
    private void StateDataLoaded (PersistenceStateData data) {
      foreach (var event_pair in events) {
        event_pair.Value.isActive = false;
      }
      int len = data.ActiveEvents.Count;
      EventIdEnum id;
      for (int i = 0; i < len; i++) {
        id = EnumUtils.ParseEnum<EventIdEnum> (data.ActiveEvents [i]);
        events [id].isActive = true;
      }
    }
  }
}
