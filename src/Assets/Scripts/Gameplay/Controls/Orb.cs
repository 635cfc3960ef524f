/// <summary>
/// Three orb values: ki20, ki10 and ki5.
/// </summary>
public enum Orb
{
    ki20,
    ki10,
    ki5
}
