// Kind of neutral character: an ally or a bonge (the lines it says when attacked differ).
public enum CharacterNeutralType
{
    Ally,
    Bonge
}
