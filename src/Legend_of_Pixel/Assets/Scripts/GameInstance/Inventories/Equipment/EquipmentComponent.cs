// Indices of the weapon hand slots in a character's EquipmentManager.
public static class EquipmentComponent
{
    public enum Slot
    {
        FIRST_WEAPON_HAND,
        SECOND_WEAPON_HAND,
        THIRD_WEAPON_HAND
    }
}
