/*
 * Contract for objects that can activate and trigger an event.
 */
namespace EventsSystem
{
    public interface IEventTrigger
    {
        void ActivateEvent();
        void TriggerEvent();
    }
}
