/// <summary>
/// Two neutral character kinds: Ally and Bonge.
/// </summary>
public enum CharacterNeutralType
{
    Ally,
    Bonge
}
