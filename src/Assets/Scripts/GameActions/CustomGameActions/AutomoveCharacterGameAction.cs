/*
 * Moves a character to a destination transform when the GameAction activates and reports
 * completion once it has settled. A coroutine issues the move and then waits for the character to
 * come to rest.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/AutomoveCharacter")]
public class AutomoveCharacterGameAction : MonoBehaviour
{
    [SerializeField]
    private AbstractCharacterController characterToPerformMovement = default;
    [SerializeField]
    private Transform transformDestination = default;
    [SerializeField]
    private bool matchTargetRotation = default;
    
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
        StartCoroutine(CoroutineActivation());
    }

    private IEnumerator CoroutineActivation()
    {
        characterToPerformMovement.AutoMove(transformDestination, matchTargetRotation);

        // Polled every frame. The action is done only when auto-move has ended, the character is
        // stopped and it is in an idle or idle-combat state. If these never all hold, Done is
        // never called.
        yield return new WaitUntil(() => 
            {
                return !characterToPerformMovement.IsInAutoMove()
                    && characterToPerformMovement.IsStopped()
                    && (characterToPerformMovement.isIdle()
                    || characterToPerformMovement.isIdleCombat());
            }
        );

        gameAction.Done();
    }
}
