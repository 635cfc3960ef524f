/*
 * On activation, it stores the inspector flag in the TouchMoveListener singleton's setting for
 * answering dodge input during a cinematic, then completes without waiting.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CanPlayerResponseDodgeInput")]
public class CanPlayerResponseDodgeInputGameAction : MonoBehaviour
{
    [SerializeField]
    private bool canPlayerResponseDodgeInput;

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
        TouchMoveListener.Instance.CanResponseDodgeInputInCinematicPropertie = canPlayerResponseDodgeInput;
        gameAction.Done();
    }
}
