using UnityEngine;

/// <summary>
/// Component to show the cinematic bars on the HUD.
/// It's done for the designers who don't have
/// programming knowledge.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ShowCinematicBars")]
public class ShowCinematicBarsGameAction : MonoBehaviour
{
    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        // Shows the cinematic bars on the HUD singleton, then completes at once without waiting
        // for them.
        HudManager.Instance.ShowCinematicBars();
        gameAction.Done();
    }
}
