/*
 * Makes a chosen character play an attack when the attached GameAction activates, then reports
 * completion either at once or after the attack finishes. Awake caches the controllers, Start
 * subscribes to activation, and the handler picks the player or non-player path and a fixed or
 * random direction. When it waits, completion is chained through two one-shot handlers: attack
 * start, then attack finish.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/AttackCharacter")]
public class AttackCharacterGameAction : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent characterComponent = default;
    [SerializeField]
    private bool isRandomAttackDirection = default;
    [SerializeField]
    private MeleeWeapon.AttackDirection attackDirection = default;
    [SerializeField]
    private bool waitEndOfAttack = default;

    /// <summary>
    /// Public so InputListenerForceStopGameAction can overwrite the serialized direction with a
    /// swiped one before this action activates.
    /// </summary>
    public MeleeWeapon.AttackDirection AttackDirection
    {
        get { return attackDirection; }
        set { attackDirection = value; }
    }

    private PlayerController playerController;
    private AbstractCharacterController abstractCharacterController;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
        abstractCharacterController = characterComponent.GetComponent<AbstractCharacterController>();
        if (characterComponent.IsPlayer)
        {
            // The player controller is looked up only for a player and stays null otherwise; only
            // the player branch below uses it.
            playerController = characterComponent.GetComponent<PlayerController>();
        }
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        if(characterComponent.IsPlayer)
        {
            if (isRandomAttackDirection)
            {
                playerController.AttackAnimationRandomDirection();
            }
            else
            {
                playerController.AttackAnimation(attackDirection);
            }
        }
        else
        {
            if (isRandomAttackDirection)
            {
                abstractCharacterController.OnPlanToAttack();
                abstractCharacterController.AttackAnimationRandomDirection();
            }
            else
            {
                // The direction is stored on the controller before the attack is planned, because
                // the animation call that follows reads the previously set direction instead of
                // taking one.
                abstractCharacterController.PreviousSetAttackDirection = attackDirection;
                abstractCharacterController.OnPlanToAttack();
                abstractCharacterController.AttackAnimationWithPreviousSetDirection();
            }
        }

        if (waitEndOfAttack)
        {
            // Both the player and non-player paths wait on the base controller's attack events.
            abstractCharacterController.OnCharacterAttackStart += OnAttackStart;
        }
        else
        {
            gameAction.Done();
        }
    }

    private void OnAttackStart()
    {
        abstractCharacterController.OnCharacterAttackStart -= OnAttackStart;
        // The finish handler is attached only after the start event fires, so a finish from an
        // attack already under way cannot end this action early. Each handler removes itself,
        // which keeps the chain one-shot.
        abstractCharacterController.OnCharacterAttackFinish += OnAttackFinish;
    }

    private void OnAttackFinish()
    {
        abstractCharacterController.OnCharacterAttackFinish -= OnAttackFinish;
        gameAction.Done();
    }
}
