/*
 * Singleton MonoBehaviour that decides how a hit lands and scales weapon damage for that outcome.
 * DefineAttackResult tries the defenceless case first (which may be a stealth kill), then a rear
 * attack, and otherwise an opposed d100 roll checked against the serialized thresholds.
 * CalculateFinalDamageAppliedAttackResult turns the chosen AttackResult into damage, and
 * ModifyDamageByToughness then divides by the target's toughness. The static instance is set by
 * the first Awake and cleared only by that object's OnDestroy.
 */
using UnityEngine;

public class CombatService : MonoBehaviour
{
    public enum AttackResult
    {
        NONE,
        NORMAL,
        REAR,
        PARRY,
        PERFECT_PARRY,
        BLOCK,
        DEFENCELESS,
        CRITICAL,
        STEALTH_KILL,
    }

    /// <summary>
    /// Thresholds for the roll difference. criticalRange is checked first and is lowered by the
    /// attacker's AttackerCriticalRangeSubtract. After that, a difference at or above hitRange is a
    /// hit, at or above blockRange a block, at or above parryRange a parry, and anything lower a
    /// perfect parry.
    /// </summary>
    [SerializeField] int hitRange;                      // By default, value 0
    [SerializeField] int criticalRange = 100;           // By default, value 100
    [SerializeField] int blockRange = -25;              // By default, value -25
    [SerializeField] int parryRange = -75;              // By default, value -75
    [SerializeField] int rearDamageMultiplyer = 5;      // By default, value 5
    [SerializeField] float criticalFactor = 1.0f;       // By default, 1.0f
    /// <summary>
    /// Subtracted from the defender's defence total while IsOverParryNegativeEffect holds, which
    /// makes a stunned defender easier to beat.
    /// </summary>
    [SerializeField] int stunDefensePenalty = 25;       // By default, value 25
    /// <summary>
    /// Divides the parry divisor, so raising it lets more damage through a parry or perfect parry.
    /// </summary>
    [SerializeField] float defenseParryPowerFactor = 1.0f;     // By default, value 1.0f

    static CombatService instance;

    public static CombatService Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // The first object to wake keeps the instance; later copies stay alive but are never
        // returned by Instance.
        if (instance == null)
        {
            instance = this;
        }
        else 
        {
            Debug.LogWarning("[CombatService] CombatService has multiple instances and it should have only one.", this);
        }
    }

    void OnDestroy()
    {
        // Only the registered object clears the reference, so destroying a duplicate does not
        // unset the live singleton.
        if (instance == this)
        {
            instance = null;
        }
    }

    #region Interface

    /// <summary>
    /// The outcome is chosen in a fixed order: defenceless, then rear, then the roll. Example:
    /// BaseAttack 40 with a roll of 60 gives 100, and BaseDefense 30 with a roll of 50 gives 80, so
    /// the difference is 20. That is below a criticalRange of 100, and for an enemy able to defend
    /// 20 &gt;= hitRange 0 gives NORMAL. A difference of -30 would instead give PARRY.
    /// </summary>
    public AttackResult DefineAttackResult(CharacterComponent attacker, CharacterComponent defender, bool isProjectile)
    {
        // Get result
        if (IsDefenceless(defender, isProjectile))
        {
            // Stealth kills are only possible for a defender that is already defenceless.
            if (IsStealthKill(defender))
            {
                return AttackResult.STEALTH_KILL;
            }
            else
            {
                return AttackResult.DEFENCELESS;
            }
        }
        else if (IsRearAttack(attacker, defender))
        {
            return AttackResult.REAR;
        }
        else
        {
            // Calculate difference
            int attackRoll = Dice.getD100();
            int difference = attacker.BaseAttack + attackRoll;

            // Both branches roll a fresh d100 for the defender; the stunned branch lowers the
            // defender's total by stunDefensePenalty.
            if (defender.IsOverParryNegativeEffect())
            {
                int defenceRoll = Dice.getD100();
                difference -= (defender.BaseDefense + defenceRoll - this.stunDefensePenalty);
            }
            else
            {
                int defenceRoll = Dice.getD100();
                difference -= (defender.BaseDefense + defenceRoll);
            }

            // Calculate critical
            if (difference >= criticalRange - attacker.AttackerCriticalRangeSubtract)
            {
                // A critical against a defender in defensive mode becomes a block.
                return defender.DefensiveModeOn ? AttackResult.BLOCK : AttackResult.CRITICAL;
            }
            else
            {
                AttackResult result;

                // The player only defends through the defensive mode
                if (defender.IsPlayer)
                {
                    result = AttackResult.NORMAL;
                }
                else
                {
                    EnemyComponent enemy = defender as EnemyComponent;

                    // Calculate AI that cannot defend
                    if (enemy != null && !enemy.CanPerformDefensiveMoves())
                    {
                        result = AttackResult.NORMAL;
                    }
                    // Calculate parry/block
                    else if (difference >= hitRange)
                    {
                        result = AttackResult.NORMAL;
                    }
                    else if (difference >= blockRange)
                    {
                        result = AttackResult.BLOCK;
                    }
                    else if (difference >= parryRange)
                    {
                        result = AttackResult.PARRY;
                    }
                    else
                    {
                        result = AttackResult.PERFECT_PARRY;
                    }
                }

                // A defender in defensive mode blocks the hits
                if (defender.DefensiveModeOn)
                {
                    if (result == AttackResult.NORMAL || result == AttackResult.CRITICAL)
                    {
                        result = AttackResult.BLOCK;
                    }
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Example critical: weaponDamage 10, criticalFactor 1 and AttackerCriticalFactorMultiplier 2
    /// give 20. Example rear: 10 times rearDamageMultiplyer 5 gives 50.
    /// </summary>
    public float CalculateFinalDamageAppliedAttackResult(Character attacker, Character defender, AttackResult modifier, float weaponDamage)
    {
        switch (modifier)
        {
            case AttackResult.CRITICAL:
                return weaponDamage * (this.criticalFactor * attacker.AttackerCriticalFactorMultiplier);

            case AttackResult.REAR:
                return weaponDamage * rearDamageMultiplyer;

            case AttackResult.BLOCK:
                {
                    // Calculate final block
                    float finalBlockDamage = weaponDamage / (defender.GetDefencePower() * defender.GetCurrentMeleeWeapon().Item.WeaponData.Defense);
                    if (finalBlockDamage > defender.GetKi())
                    {
                        return weaponDamage;
                    }
                    else
                    {
                        return finalBlockDamage;
                    }
                }

            case AttackResult.DEFENCELESS:
                return weaponDamage * attacker.AttackerOpportunityFactorMultiplier;

            case AttackResult.STEALTH_KILL:
                // One more than the defender's current health, whatever the weapon damage.
                return defender.GetHealth() + 1.0f;

            case AttackResult.PARRY:
            case AttackResult.PERFECT_PARRY:
                // Example: weaponDamage 20, defence power 2, weapon Defense 5 and
                // defenseParryPowerFactor 1 give 20 / 10 = 2.
                return weaponDamage / (defender.GetDefencePower() * defender.GetCurrentMeleeWeapon().Item.WeaponData.Defense / defenseParryPowerFactor);

            case AttackResult.NORMAL:
                return weaponDamage;

            default:
                return weaponDamage;
        }
    }

    /// <summary>
    /// Example: 20 damage against Toughness 4 gives 5.
    /// </summary>
    public static float ModifyDamageByToughness(float damage, CharacterComponent target, AttackResult attackResult = AttackResult.NONE)
    {
        return (damage / target.Toughness);
    }
    #endregion

    #region Private
    /// <summary>
    /// The attack counts as rear only if the target is not in defensive mode, the two characters
    /// face within 60 degrees of each other, and the attacker is behind the target.
    /// </summary>
    private bool IsRearAttack(CharacterComponent actor, CharacterComponent target)
    {
        // If target is defcending, he CAN'T be attacked by his back
        if (!target.DefensiveModeOn)
        {
            // If difference between target direction and attacker direction is greater than 60 degrees, then it's not a rear attack
            float targetAngle = Vector3.Angle(target.gameObject.transform.forward, actor.gameObject.transform.forward);
            if (targetAngle > 60)
            {
                return false;
            }

            // This is the vector from the target to the attacker. An angle above 90 degrees to the
            // attacker's forward means the attacker is facing toward the target, so with matching
            // facings it stands behind the target's back.
            Vector3 comparativeAngle = actor.gameObject.transform.position - target.gameObject.transform.position;
            float rearAngle = Vector3.Angle(actor.gameObject.transform.forward, comparativeAngle);
            if (rearAngle > 90)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// A non-player counts as stealth-killable when it is not aware of an enemy and is not in its
    /// reaction time. Players are never stealth-killed.
    /// </summary>
    private bool IsStealthKill(CharacterComponent target)
    {
        if (!target.IsPlayer)
        {
            EnemyComponent enemy = (EnemyComponent)target;
            if (enemy != null)
            {
                return (!target.IsAwareOfAnEnemy() && !enemy.OnReactionTime);
            }
            else
            {
                Debug.LogError("[CombatService] Cannot cast " + target.name + " as EnemyComponent!", this);
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Defensive mode always prevents defencelessness. For melee, the target must lack a melee
    /// weapon and be unable to avoid it; for projectiles, only CanAvoidDefenselessProjectile
    /// decides.
    /// </summary>
    private bool IsDefenceless(CharacterComponent target, bool isProjectile)
    {
        if (!target.DefensiveModeOn)
        {
            if (!isProjectile)
            {
                return (!target.HasCurrentMeleeWeapon() && !target.CanAvoidDefenselessMelee);
            }
            else
            {
                return (!target.CanAvoidDefenselessProjectile);
            }
        }
        else
        {
            return false;
        }
    }
    #endregion
}
