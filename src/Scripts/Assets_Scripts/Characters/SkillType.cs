/// <summary>
/// Enum of skill types whose only value is None.
/// </summary>
public enum SkillType
{
    None
}
