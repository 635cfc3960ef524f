/// <summary>
/// Plain per-level values for XP, ki, skill, ki powers and strike power.
/// </summary>
public class LevelStats
{
    public int level;
    public int xp;
    public float ki;
    public int skill;
    public int kiMinorPower;
    public int kiMajorPower;
    public float strikePower;
}
