/*
 * Moves and rotates a chosen transform to match a target's pose over a fixed time once its
 * GameAction activates. Activation captures the start and end poses and sets the moving flag;
 * Update then interpolates linearly on elapsed time and calls Done when the move completes.
 */
using UnityEngine;

/// <summary>
/// Moves transform from one place to another
/// It's done for the designers who don't have
/// programming knowledge.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/MoveTransform")]
public class MoveTransformGameAction : MonoBehaviour
{
    [SerializeField]
    private Transform transformToMove;

    [SerializeField]
    private Transform target;

    [SerializeField]
    private float time;

    private Vector3 initialPosition;
    private Vector3 finalPosition;
    private Quaternion initialRotation;
    private Quaternion finalRotation;

    private float timeCounter;
    private bool moving;

    private GameAction gameAction;


    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void Update()
    {
        if (moving)
        {
            this.timeCounter += Time.deltaTime;
            // Elapsed time over duration, clamped to 0..1; e.g. after 0.5 s of a 2 s move the
            // transform sits a quarter of the way along.
            var timeCounterNormalized = Mathf.Clamp01(this.timeCounter / this.time);
            this.transformToMove.transform.position = Vector3.Lerp(initialPosition, finalPosition, timeCounterNormalized);
            this.transformToMove.transform.rotation = Quaternion.Lerp(initialRotation, finalRotation, timeCounterNormalized);

            if (Mathf.Approximately(timeCounterNormalized, 1.0f))
            {
                this.moving = false;
                this.gameAction.Done();
            }
        }
    }

    private void ObjectOnActivated(GameAction obj)
    {
        this.moving = true;
        // Poses are captured at activation, so later movement of the target is not followed.
        this.initialPosition = this.transformToMove.transform.position;
        this.finalPosition = this.target.transform.position;
        this.initialRotation = this.transformToMove.transform.rotation;
        this.finalRotation = this.target.transform.rotation;
    }
}
