/*
 * On activation, it writes the inspector flag to the TouchMoveListener singleton's
 * all-inputs-during-cinematic setting and completes immediately, so separate instances can switch
 * it on and off.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CanPlayerResponseAllInputs")]
public class CanPlayerResponseAllInputsGameAction : MonoBehaviour
{
    [SerializeField]
    private bool canPlayerRespondeAllInputsOnCinematic;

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
        TouchMoveListener.Instance.CanPlayerRespondeAllInputsOnCinematic = canPlayerRespondeAllInputsOnCinematic;
        gameAction.Done();
    }
}
