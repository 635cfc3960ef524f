/*
 * On activation, asks the chosen character controller to turn smoothly toward a target transform,
 * then reports the action done at once.
 */
using UnityEngine;

/// <summary>
/// Component that makes an AbstractCharacterController character to orientate to a target transform position.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/RotateToTransform")]
public class RotateToTransformGameAction : MonoBehaviour
{
    [SerializeField]
    private AbstractCharacterController characterToPerformRotation;

    [SerializeField]
    private Transform transformToLook;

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
        // The direction passed is the vector from the character to the target's current position,
        // so its length varies with distance.
        characterToPerformRotation.SmoothRotation_OneCall(transformToLook.position - characterToPerformRotation.transform.position);

        gameAction.Done();
    }
}
