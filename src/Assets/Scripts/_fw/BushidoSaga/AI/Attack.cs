/*
 * Behavior tree action that stops the character, waits a short planning delay, then plays a melee
 * attack in a randomly picked direction and reports how it ended. OnStart picks the direction,
 * stops movement and tells AIManager an attack began. OnUpdate then steps through PLAN_TO_ATTACK,
 * SET_TO_ATTACK and PLAYING_ATTACK while the character stays in an attack state. It returns
 * Success when the attack is over and the player is dead, and Failure otherwise. OnEnd resets the
 * step and clears the controller's attack state.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskDescription("If distance between you and target is less than stipulated, you can attack.")]
[TaskCategory("Bushido Saga")]
public class Attack : BaseAction
{
    private const float PARRY_SIGNAL_PREDICTION_TIME = 0.5f;

    /// <summary>
    /// NONE is the value between runs, and it also marks a failed animation setup.
    /// </summary>
    private enum AttackStep
    {
        NONE,
        PLAN_TO_ATTACK,
        SET_TO_ATTACK,
        PLAYING_ATTACK
    }

    private AttackStep currentAttackStep;
    private PlayerComponent playerComponent;
    private float currentTime;
    private float timeToAttack; // Warning: it delays the combo.

    public Attack() { }

    /// <summary>
    /// Calls base first so characterComponent and characterController are cached before this method
    /// uses them.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        playerComponent = PlayerController.Instance.getPlayerComponent();
        SetTarget(playerComponent.transform);
        timeToAttack = PARRY_SIGNAL_PREDICTION_TIME;

        // This is an exact type match, so subclasses of NeutralCharacterController skip it;
        // matching characters reread their controller as CharacterBaseController.
        if(characterComponent.GetType() == typeof(NeutralCharacterController))
        {
            characterController = gameObject.GetComponent<CharacterBaseController>();
        }

        currentAttackStep = AttackStep.NONE;
    }

    public override void OnStart()
    {
        MeleeWeapon.AttackDirection? attackDirectionPicked = 
            characterController.PickRandomAvailableAttackDirectionForCurrentWeapon();

        // With no direction available, PreviousSetAttackDirection keeps its old value and the
        // attack still proceeds.
        if (attackDirectionPicked != null)
        {
            characterController.PreviousSetAttackDirection = attackDirectionPicked.Value;
        }
        else
        {
            Debug.LogError("[Attack] Trying to melee attack, but there is no available attack direction for the current weapon.");
        }

        characterController.OnPlanToAttack();
        characterController.StopMovement();
        currentTime = 0;
        currentAttackStep = AttackStep.PLAN_TO_ATTACK;

        // The as cast passes null when the character is not an EnemyComponent.
        AIManager.Instance.AIJustStartedAttack(characterComponent as EnemyComponent);
    }

    public override TaskStatus OnUpdate()
    {
        TaskStatus state;

        // Leaving the attack state at any step ends the task at once.
        if (characterComponent.IsSetToAnAttackState())
        {
            if (currentAttackStep == AttackStep.PLAN_TO_ATTACK)
            {
                currentTime += Time.deltaTime;
                // Example: with the 0.5 s delay at 60 fps (about 0.0167 s per frame), the strict
                // comparison passes after roughly 31 frames.
                if (currentTime > timeToAttack)
                {
                    characterController.AttackAnimationWithPreviousSetDirection();
                    if (characterController.IsNormalAttackAnimationSet() || characterController.IsSpecialAttackAnimationSet())
                    {
                        currentAttackStep = AttackStep.SET_TO_ATTACK;
                    }
                    else
                    {
                        Debug.LogError("[Attack] Attack animation is not set!");

                        // NONE sends the next tick into the final else branch, which logs and
                        // returns Failure.
                        currentAttackStep = AttackStep.NONE;
                    }
                }

                state = TaskStatus.Running;
            }
            else if (currentAttackStep == AttackStep.SET_TO_ATTACK)
            {
                // Stays in this state while the attack animation is setup. 
                // Can exit to the next state only if the animation is really playing.
                if (characterController.IsAttacking())
                {
                    // PLAYING_ATTACK is only entered once the animation is confirmed playing, so
                    // an attack that has not started yet is never read as finished.
                    currentAttackStep = AttackStep.PLAYING_ATTACK;
                }

                state = TaskStatus.Running;
            }
            else if (currentAttackStep == AttackStep.PLAYING_ATTACK)
            {
                // The outcome depends only on whether the player died, not on whether the attack
                // hit.
                if (!characterController.IsAttacking())
                {
                    if (this.playerComponent.IsDead())
                    {
                        state = TaskStatus.Success;
                    }
                    else
                    {
                        state = TaskStatus.Failure;
                    }
                }
                else
                {
                    state = TaskStatus.Running;
                }
            }
            else
            {
                Debug.LogError("[Attack] CurrentAttackStep " + currentAttackStep + " not expected. Review attack logic.");
                state = TaskStatus.Failure;
            }
        }
        else
        {
            if (this.playerComponent.IsDead())
            {
                state = TaskStatus.Success;
            }
            else
            {
                state = TaskStatus.Failure;
            }
        }

        return state;
    }

    public override void OnEnd()
    {
        currentAttackStep = AttackStep.NONE;
        characterController.ClearAttackState();
    }
}
