/// <summary>
/// Identifiers of daily reward presets; it has a single member.
/// </summary>
public enum DailyRewardPresetIdEnum
{
    DailyReward_rank_0_ashigaru
}
