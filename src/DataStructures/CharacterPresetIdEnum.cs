/// <summary>
/// Identifiers of character presets, with None as the first value.
/// </summary>
public enum CharacterPresetIdEnum
{
    None,
    Smith_Level_0,
    Smith_Level_1
}
