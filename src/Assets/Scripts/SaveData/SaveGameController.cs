/// <summary>
/// Holds a save slot's index and name, set through the two-argument constructor or field by field
/// after the empty one.
/// </summary>
public class SaveGameController
{
    public int slotIndex;
    public string slotName;

    public SaveGameController()
    {
    }

    public SaveGameController(int slotIndex, string slotName)
    {
        this.slotIndex = slotIndex;
        this.slotName = slotName;
    }
}
