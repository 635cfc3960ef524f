/// <summary>
/// Seven named constants, most of them sharing names with layers in BushidoCollision.
/// </summary>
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
