/*
 * On activation, makes arrowCheckpointToTrigger the current checkpoint of ArrowController and then
 * completes its GameAction. The OnActivate handler is removed again when this component is
 * destroyed.
 */
using UnityEngine;

/// <summary>
/// Triggers an arrow checkpoint directly
/// </summary>
[RequireComponent(typeof(GameAction))]
public class TriggerArrowCheckpointGameAction : MonoBehaviour
{
    private GameAction gameAction;

    [SerializeField]
    private ArrowCheckpoint arrowCheckpointToTrigger;
    
    private void Awake()
    {
        this.gameAction = this.GetComponent<GameAction>();
    }

    private void Start()
    {
        this.gameAction.OnActivate += ObjectOnActivated;
    }

    private void OnDestroy()
    {
        // The null check uses Unity's overloaded equality, so it also covers a GameAction that has
        // already been destroyed during teardown.
        if (this.gameAction != null)
        {
            this.gameAction.OnActivate -= ObjectOnActivated;
        }
    }

    private void ObjectOnActivated(GameAction obj)
    {
        if (this.arrowCheckpointToTrigger != null)
        {
            ArrowController.Instance.SetCurrentCheckpoint(this.arrowCheckpointToTrigger);
        }
        else
        {
            // With no checkpoint assigned, only a warning naming this object is logged. Done still
            // runs below, so the sequence is not held up.
            Debug.LogWarning("[TriggerArrowCheckpointGameAction] No arrowCheckpointToTrigger is set on GameAction: "+name,this);
        }
        gameAction.Done();
    }
}
