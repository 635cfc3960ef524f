/*
 * On activation, it stores the inspector flag in the TouchMoveListener singleton's setting for
 * answering parry input during a cinematic, then completes without waiting.
 */
using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/CanPlayerResponseParryInput")]
[RequireComponent(typeof(GameAction))]
public class CanPlayerResponseParryInputGameAction : MonoBehaviour
{
    [SerializeField]
    private bool canResponseParryInputInCinematic;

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
        TouchMoveListener.Instance.CanResponseParryInputInCinematicPropertie = canResponseParryInputInCinematic;
        gameAction.Done();
    }
}
