using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Component to Translate a player from one place to another
/// It's done for the designers who don't have
/// programming knowledge.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/MoveCharacter")]
public class MoveCharacterGameAction : MonoBehaviour
{
    [SerializeField]
    private AbstractCharacterController abstractCharacterController;

    [SerializeField]
    private Transform target;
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
        // Warp teleports the agent onto the target position at once, so Done follows immediately
        // with no walking.
        NavMeshAgent nma = abstractCharacterController.NavMeshAgent;

        nma.Warp(target.position);

        gameAction.Done();
    }
}
