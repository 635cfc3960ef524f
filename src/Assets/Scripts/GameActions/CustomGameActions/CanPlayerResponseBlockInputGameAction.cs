/*
 * On activation, it stores the inspector flag in the TouchMoveListener singleton's setting for
 * answering block input during a cinematic, then completes without waiting.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/CanPlayerResponseBlockInput")]
public class CanPlayerResponseBlockInputGameAction : MonoBehaviour
{
    [SerializeField]
    private bool canResponseBlockInputInCinematic;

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
        TouchMoveListener.Instance.CanResponseBlockInputInCinematicPropertie = canResponseBlockInputInCinematic;
        gameAction.Done();
    }
}
