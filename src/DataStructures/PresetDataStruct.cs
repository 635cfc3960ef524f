// A preset of items: its id (character, loot or daily reward), the fixed items and the random bundles with their chances.
[System.Serializable]
public struct PresetData
{
    public CharacterPresetIdEnum characterPresetId;
    public LootPresetIdEnum lootPresetId;
    public DailyRewardPresetIdEnum dailyRewardPresetId;
    public string[] fixedItems;
    public PresetDataElement[] elements;
}
