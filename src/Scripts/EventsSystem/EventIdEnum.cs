/*
 * Identifiers for story moments in the levels and the dojo, one value each.
 */
namespace EventsSystem
{
    public enum EventIdEnum
    {
        /// <summary>
        /// First, so zero and any unset field mean no event.
        /// </summary>
        None,
        Level_002_ShrineReached,
        Level_002_ShrineGateOpened,
        Level_002_ShrineCinematicStart,
        Level_002_ShrineCinematicSeen,
        Level_A_AkoCastle_LetterReceived,
        Level_A_AkoCastle_MonkWaits,
        Level_A_AkoCastle_MonkGuideEnded,
        Level_A_AkoCastle_LordsChestOpened,
        Level_A_AkoCastle_LordsChestPicked,
        Level_001_LessonDone,
        Level_001_WestWallOpened,
        Ako_Dojo_WaveStart,
        Ako_Dojo_KiLow
    }
}
