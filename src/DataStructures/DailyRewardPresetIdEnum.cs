// The ids of the daily rewards' item presets.
public enum DailyRewardPresetIdEnum
{
    DailyReward_rank_0_ashigaru
}
