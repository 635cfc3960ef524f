// A component that activates and triggers its event through EventsManager.
namespace EventsSystem
{
    public interface IEventTrigger
    {
        void ActivateEvent();
        void TriggerEvent();
    }
}
