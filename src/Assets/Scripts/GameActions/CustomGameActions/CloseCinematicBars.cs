/*
 * When the GameAction activates, it closes the HUD's cinematic bars through HudManager and
 * completes in the same call without waiting.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CloseCinematicBars")]
public class CloseCinematicBarsGameAction : MonoBehaviour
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
        HudManager.Instance.CloseCinematicBars();
        gameAction.Done();
    }
}
