/*
 * Player-specific character controller and scene singleton. Awake registers the instance and sets
 * the Kuranosuke profile. Start initializes, turns on custom updates at the combat locomotion rate
 * and routes the targeted callback to VerifyJump. Attack input is throttled by
 * minTimeToPlayOtherAttackAnim, then starts either a special attack or a normal directional
 * attack. The defense, interaction and jump overrides add HUD, game manager, camera and nav-mesh
 * side effects around the base behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(SpecialAttack.SpecialAttackController))]
public sealed class PlayerController : AbstractCharacterController
{
    private static PlayerController instance;
    
	// Time based on the length of the first attack animation 
	[SerializeField]float minTimeToPlayOtherAttackAnim = 0.75f;
    /// <summary>
    /// Negative infinity makes the very first attack always pass the time-since-last-trigger check.
    /// </summary>
    float lastTimeAttackTriggerSet = Mathf.NegativeInfinity;

    public static PlayerController Instance
    {
        get { return instance; }
    }

    private PlayerComponent playerComponent;

    private GameObject defensiveSignal;

    public override void Awake()
    {
        base.Awake();

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[PlayerController] PlayerController has multiple instances and it should have only one.", this);
        }

        playerComponent = GetComponent<PlayerComponent>();
        // Setting the profile in Awake means it is in place before this object's Start runs
        // initialize.
        playerComponent.setProfile(CharacterProfile.Kuranosuke);
    }

    public void Start()
    {
        initialize();

        // The update rate is set before custom updates are enabled, so the first custom update
        // already uses it.
        customUpdateFrequence = COMBAT_LOCOMOTION_DIVIDER;
        enableCustomUpdate(true);

        playerComponent.OnPlayerGotTargeted = OnGotTargeted;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (instance == this)
        {
            instance = null;
        }
    }

    protected override void onFixedUpdate()
    {
        // Sets animation state to Idle if player is not dead anymore.
        if (!characterComponent.IsDead() && animatorStateInfos[0].fullPathHash == ActionStateManager.DEATH && !animator.IsInTransition(1))
        {
            // Handles revival: if the character is alive but layer 0 is still in the death state
            // and layer 1 is not transitioning, the dying flag is cleared so the animator can
            // leave that state.
            animator.SetBool(AnimHashes.DyingBool, false);
        }

        base.onFixedUpdate();
    }

    public override void Move(float speed, Vector3 direction, bool drivingMode)
    {
        // Decrease move speed if on combat animation.
        if (IsInCombatAnimation())
        {
            speed *= playerComponent.getCombatMovementSpeedFactor();
        }

        base.Move(speed, direction, drivingMode);
    }

    public override void AttackAnimation(MeleeWeapon.AttackDirection attackDirection)
    {
        // Vector2.one is a default swipe; it only matters when the weapon lacks the requested
        // direction and the nearest available one must be chosen.
        AttackAnimation(attackDirection, Vector2.one);
    }

    public void AttackAnimation(MeleeWeapon.AttackDirection attackDirection, Vector2 attackSwipeInput)
    {
        // The base attack logic runs even when the player is stunned or unarmed; the checks below
        // only gate this class's animator work.
        base.AttackAnimation(attackDirection);

        // A stunned player returns before StopMovement, so movement is left untouched.
        if (IsStunned())
        {
            return;
        }
        StopMovement();

        if (characterComponent.HasCurrentMeleeWeapon())
        {
            MeleeWeapon mWeapon = characterComponent.GetCurrentMeleeWeapon() as MeleeWeapon;

            if (!mWeapon.IsBroken())
            {
                float timePassed = Time.time - lastTimeAttackTriggerSet;
                // There are two gates. More than 0.75 seconds must have passed since the last
                // trigger. If an attack-tagged state is playing, it must also have played longer
                // than that. Example: a tap 0.5 seconds after the last trigger is ignored.
                if (timePassed > minTimeToPlayOtherAttackAnim &&
                    IsCurrentAnimationStateOkForAttack())
                {
                    // The timestamp is taken before the special attack test, so a special attack
                    // throttles the next input too.
                    lastTimeAttackTriggerSet = Time.time;

                    SpecialAttack.SpecialAttackType specialAttack;
                    if (specialAttackController != null && characterComponent.LockTarget != null)
                    {
                        specialAttack =
                            specialAttackController.RunSpecialAttacksTestCriterias(this, characterComponent,
                                characterComponent.LockTarget.transform);
                    }
                    else
                    {
                        Debug.LogWarning("[PlayerController] specialAttackController or LockTarget is null!", this);
                        specialAttack = SpecialAttack.SpecialAttackType.NONE;
                    }

                    // A special attack skips the weapon type and direction parameters, but
                    // AttackTrigger below is still set in both branches.
                    if (specialAttack != SpecialAttack.SpecialAttackType.NONE)
                    {
                        specialAttackController.StartSpecialAttack(specialAttack);
                    }
                    else
                    {
                        // Sets weapon type parameter.
                        animator.SetInteger(AnimHashes.WeaponType, (int) mWeapon.Item.WeaponData.WeaponClass);

                        // Sets attack direction type parameter.
                        if (mWeapon.IsAvailableAttackDirection(attackDirection))
                        {
                            animator.SetInteger(AnimHashes.AttackDirection, (int) attackDirection);
                        }
                        else
                        {
                            MeleeWeapon.AttackDirection nextAttackDirecion =
                                mWeapon.GetNearestAttackDirectionAvailable(attackSwipeInput);
                            animator.SetInteger(AnimHashes.AttackDirection, (int) nextAttackDirecion);
                        }
                    }

                    // Activates attack animation trigger.
                    animator.SetTrigger(AnimHashes.AttackTrigger);
                    OnPlanToAttack();
                }
            }
        }
    }

    /// <summary>
    ///  Check the current animation state like other attack animations etc ...
    /// </summary>
    private bool IsCurrentAnimationStateOkForAttack()
    {
        AnimatorStateInfo animState = animator.GetCurrentAnimatorStateInfo(0);
        if (animState.tagHash != AnimHashes.AttackTag)
            return true;

        // Example: a clip of 1.2 seconds at normalizedTime 0.5 has played 0.6 seconds, which is
        // not more than 0.75, so the attack is refused.
        float animPlayTime = animState.length * animState.normalizedTime;

        return animPlayTime > minTimeToPlayOtherAttackAnim;
    }

    public PlayerComponent getPlayerComponent()
    {
        return playerComponent;
    }

    private void OnGotTargeted()
    {
        VerifyJump();
    }

    public override void VerifyJump()
    {
        if (enableJump)
        {
            if (characterComponent.InCombatMode)
            {
                enableJump = false;
                // Area index n is bit 2 to the power n in the mask. Subtracting and adding it only
                // works because enableJump records whether that bit is currently set, so the two
                // branches must stay paired.
                NavMeshAgent.areaMask -= (int)Mathf.Pow(2, NavMesh.GetAreaFromName("Jump"));
            }
        }
        else
        {
            if (!characterComponent.InCombatMode)
            {
                enableJump = true;
                NavMeshAgent.areaMask += (int)Mathf.Pow(2, NavMesh.GetAreaFromName("Jump"));
            }
        }
    }

    public override void SetDefense(bool defenseOn)
    {
        base.SetDefense(defenseOn);

        if (defenseOn)
        {
            // Defending shows the defensive UI and removes the block icon; lowering the guard puts
            // the icon back at the parry pivot and clears that UI.
            playerComponent.CreateDefensiveUi();
            HudManager.Instance.DisableBlockIcon();
        }
        else
        {
            HudManager.Instance.ShowBlockIcon(characterComponent.UiParryIconPivot);
            playerComponent.ClearDefensiveUi();
        }
    }

    public override void PlayInteractionAnimation(InteractionType type)
    {
        // GameManager and the camera are told before the base animation starts; stopping reverses
        // the order, with the base stop running first.
        GameManager.Instance.StartInteraction();
        CameraController.Instance.OnPlayerInteraction();
        base.PlayInteractionAnimation(type);
    }

    public override void StopInteractionAnimation()
    {
        base.StopInteractionAnimation();
        GameManager.Instance.StopInteraction();
    }
}
