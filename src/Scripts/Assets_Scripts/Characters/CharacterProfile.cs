// The story character a Character plays.
public enum CharacterProfile
{
    Kuranosuke
}
