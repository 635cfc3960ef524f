/// <summary>
/// Holds the current scene state as a static STATE value starting at Menu; changeState and the
/// public field both set it, and currentState reads it.
/// </summary>
public class GameState
{
    public enum STATE
    {
        Menu,
        Cutscene_1_Opening,
        Level_0_Forest,
        Level_001,
        Level_002,
        Level_003,
        Level_004,
        Level_005,
        Level_006,
        Level_A_AkoCastle,
        Level_B_Kaihin,
        Level_X1_Nightmare,
        Level_X2_Nightmare,
        Ako_Dojo,
        DuelMode
    }

    public static STATE state = STATE.Menu;

    public static STATE currentState
    {
        get { return state; }
    }

    public static void changeState(STATE newState)
    {
        state = newState;
    }
}
