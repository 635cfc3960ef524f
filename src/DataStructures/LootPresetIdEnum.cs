/// <summary>
/// Identifiers of loot presets; Undefined is its only member.
/// </summary>
public enum LootPresetIdEnum
{
    Undefined
}
