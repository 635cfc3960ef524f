/*
 * Listens for its GameAction's activation, then enables or disables the HUD buttons through
 * HudManager according to the serialized flag.
 */
using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/ActiveHud")]
[RequireComponent(typeof(GameAction))]
public class ActiveHudGameAction : MonoBehaviour
{
    [SerializeField]
    private bool active;
    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        // The handler stays subscribed, so each later activation repeats the toggle and calls Done
        // again.
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        if(active)
            HudManager.Instance.EnableHudButtons();
        else 
            HudManager.Instance.DisableHudButtons();

        // Done is reached in both branches, so the action always reports completion after the
        // toggle.
        gameAction.Done();
    }
}
