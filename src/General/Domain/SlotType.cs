/// <summary>
/// Slot type values; None is the only member.
/// </summary>
public enum SlotType
{
    None
}
