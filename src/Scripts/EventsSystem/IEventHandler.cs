// A component that runs its action when its event is triggered through EventsManager.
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
