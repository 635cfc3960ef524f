// Kind of skill a character uses (Character.currentSkillType, SaveGame.power).
public enum SkillType
{
    None
}
