/*
 * Bridges a GameAction to an ObjectDisplacer: activation starts the displacer's movement, and the
 * action is reported done only when the displacer raises its completed-movement event, so the
 * sequence waits for the whole movement.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ObjectDisplacer")]
public class ObjectDisplacerGameAction : MonoBehaviour
{
    [SerializeField]
    private ObjectDisplacer objectDisplacer;

    private GameAction gameAction;

    private void Awake()
    {
        this.gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        this.gameAction.OnActivate += ObjectOnActivated;
        this.objectDisplacer.OnCompletedMovement += ObjectDisplacerOnCompletedMovement;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        this.objectDisplacer.Play();
    }

    private void ObjectDisplacerOnCompletedMovement()
    {
        this.gameAction.Done();
    }
}
