// The Unity tags the game compares against (Tags.X.ToString() is the tag name).
public enum Tags
{
    Player,
    Enemy,
    NPC,
    Ground,
    HardObject,
    SmartObject,
    DumbCollectableItem
}
