// Ki orb sizes that KiOrbsController drops: 20, 10 or 5 Ki each.
public enum Orb
{
    ki20,
    ki10,
    ki5
}
