/*
 * Contract for handlers: callback registration and two actions on a triggered event.
 */
namespace EventsSystem
{
    public interface IEventHandler
    {
        void RegisterCallbackActions();
        void UnregisterCallbackActions();
        void EventTriggeredAction();
        void EventTriggeredImmediateAction();
    }
}
