/*
 * Chooses a special attack before each melee attack. DefineIfNextAttackIsSpecialAttack tests the
 * special-attack criteria against the locked target and stores the matching data. AttackAnimation
 * then starts that special attack, or sets the animator's attack trigger, direction and weapon
 * class for a normal attack. On death, the spawner is told this object is done, which lets wave
 * logic that listens to that spawner move on.
 */
using UnityEngine;
using SpecialAttack;

public class CharacterBaseController : AbstractCharacterController
{
    /// <summary>
    /// Null means the next attack is a normal one; it stays set until ClearSpecialAttack or the
    /// next DefineIfNextAttackIsSpecialAttack call.
    /// </summary>
    private SpecialAttackController.SpecialAttackCharacterData nextSpecialAttackSet;

    public SpecialAttackController.SpecialAttackCharacterData NextSpecialAttackSet
    {
        get { return nextSpecialAttackSet; }
    }

    public bool HasSpecialAttackSet
    {
        get { return nextSpecialAttackSet != null; }
    }

    void Start()
    {
        initialize();

        nextSpecialAttackSet = null;
    }

    public bool DefineIfNextAttackIsSpecialAttack()
    {
        // Without a locked target or a special-attack controller the result is always null, so the
        // attack is normal.
        if ((characterComponent.LockTarget != null) && (specialAttackController != null))
        {
            SpecialAttackType testedAttackType =
                specialAttackController.RunSpecialAttacksTestCriterias(this, characterComponent, characterComponent.LockTarget.transform);

            if (testedAttackType != SpecialAttackType.NONE)
            {
                nextSpecialAttackSet = specialAttackController.GetSpecialAttackDataOf(testedAttackType);
            }
            else
            {
                nextSpecialAttackSet = null;
            }
        }
        else
        {
            nextSpecialAttackSet = null;
        }

        return (nextSpecialAttackSet != null);
    }

    public void ClearSpecialAttack()
    {
        nextSpecialAttackSet = null;
    }

    public override void AttackAnimation(MeleeWeapon.AttackDirection attackDirection)
    {
        base.AttackAnimation(attackDirection);

        // When stunned, unarmed or holding a broken weapon, nothing is played beyond the base
        // call.
        if (!IsStunned() && characterComponent.HasCurrentMeleeWeapon())
        {
            MeleeWeapon currentNormalWeapon = characterComponent.GetCurrentMeleeWeapon() as MeleeWeapon;

            if (!currentNormalWeapon.IsBroken())
            {
                // The stored special attack is not cleared here, so it is used again on later
                // attacks until something clears or redefines it.
                if (nextSpecialAttackSet != null)
                {
                    specialAttackController.StartSpecialAttack(nextSpecialAttackSet.specialAttackType);
                }
                else
                {
                    animator.SetTrigger(AnimHashes.AttackTrigger);
                    animator.SetInteger(AnimHashes.AttackDirection, (int)attackDirection);
                    // The animator receives the weapon class as an int, so animator conditions
                    // must match the enum's numeric values.
                    animator.SetInteger(AnimHashes.WeaponType, (int)currentNormalWeapon.Item.WeaponData.WeaponClass);
                }
            }
        }
    }

    public override void Die()
    {
        base.Die();

        if (spawner != null)
        {
            // Only spawned characters have a spawner; others just run the base death.
            spawner.NotifyThatObjectIsDone(gameObject);
        }
    }

    public void releaseArrow()
    {
        Debug.Log("[CharacterBaseController] releaseArrow method is not implemented.");
    }
}
