/*
 * Per-event record: its id, two callback chains and an active flag.
 */
using System;

namespace EventsSystem {

  [Serializable]
  public class EventData {

    public EventIdEnum id;
    public Action OnTriggerAction;
    public Action OnTriggerImmediateAction;
    public bool isActive;
  }
}
