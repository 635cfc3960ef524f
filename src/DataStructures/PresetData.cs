/// <summary>
/// Inspector-editable preset with an id, fixed item entries and percent-rolled bundle elements.
/// </summary>
[System.Serializable]
public struct PresetData
{
    public CharacterPresetIdEnum characterPresetId;
    public LootPresetIdEnum lootPresetId;
    public DailyRewardPresetIdEnum dailyRewardPresetId;
    public string[] fixedItems;
    public PresetDataElement[] elements;
}
