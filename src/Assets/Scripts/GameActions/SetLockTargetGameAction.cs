/*
 * On activation, tells the configured character to lock onto the configured target character
 * through SetLockTarget, then reports the action done in the same call, so the sequence moves on
 * without waiting.
 */
using UnityEngine;

/// <summary>
/// Set the lock target for a character.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/SetLockTarget")]
public class SetLockTargetGameAction : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent character;

    [SerializeField]
    private CharacterComponent target;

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
        character.SetLockTarget(target);
        gameAction.Done();
    }
}
