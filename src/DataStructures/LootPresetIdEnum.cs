// The ids of the loot holders' item presets.
public enum LootPresetIdEnum
{
    Undefined
}
