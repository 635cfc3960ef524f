// The ids of the characters' item presets (vendors' backpacks by level).
public enum CharacterPresetIdEnum
{
    None,
    Smith_Level_0,
    Smith_Level_1
}
