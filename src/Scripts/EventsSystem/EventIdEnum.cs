namespace EventsSystem
{
    public enum EventIdEnum
    {
        None,
        Level_002_ShrineReached,
        Level_002_ShrineGateOpened,
        Level_002_ShrineCinematicStart,
        Level_002_ShrineCinematicSeen
    }
}
