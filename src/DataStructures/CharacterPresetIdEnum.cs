// The ids of the characters' item presets (vendors' backpacks by level).
public enum CharacterPresetIdEnum
{
    None
}
