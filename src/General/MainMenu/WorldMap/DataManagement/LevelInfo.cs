/// <summary>
/// Links a level's state and index to the following level's state.
/// </summary>
public class LevelInfo
{
    public GameState.STATE levelName;
    public int levelIndex;
    public GameState.STATE nextLevel;
}
