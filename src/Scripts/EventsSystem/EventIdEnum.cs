// The ids of the game's events (EventsManager keeps one EventData per value).
namespace EventsSystem
{
    public enum EventIdEnum
    {
        None
    }
}
