/// <summary>
/// Holds the Slot enum naming three weapon-hand slots, and nothing else.
/// </summary>
public static class EquipmentComponent
{
    public enum Slot
    {
        FIRST_WEAPON_HAND,
        SECOND_WEAPON_HAND,
        THIRD_WEAPON_HAND
    }
}
