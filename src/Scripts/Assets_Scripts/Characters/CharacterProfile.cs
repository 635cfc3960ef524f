/// <summary>
/// Enum of character profiles whose only value is Kuranosuke.
/// </summary>
public enum CharacterProfile
{
    Kuranosuke
}
