// Kind of a saved Slot.
public enum SlotType
{
    None
}
