/*
 * Resolves a single hit from one character on another and applies everything that follows from it.
 * ApplyAttackHitEffects first picks an attack kind from which optional argument is set. It then
 * works out the outcome (block, parry, perfect parry, or a result the target supplies) and, in
 * this order, stun, damage through DefineCombatDamage, armor wear, toughness, camera shake, Ki or
 * health loss, the target's reaction, floating text, death, the attacker's Ki gain and combo
 * tracking. Other code reaches the one registered component through the static Instance, which
 * Awake sets and OnDestroy clears.
 */
using EZCameraShake;
using KiPowers;
using SpecialAttack;
using UnityEngine;

public class CombatAnimationController : MonoBehaviour
{
    /// <summary>
    /// Holds the first component whose Awake ran; later copies only log a warning and are never
    /// reachable through Instance.
    /// </summary>
    private static CombatAnimationController instance;
    /// <summary>
    /// Percentage of the attacker's TotalKi given back after each hit on a living target; with 5
    /// and a TotalKi of 200 the attacker gains 10 Ki.
    /// </summary>
    [SerializeField] float kiRecoverBase = 5;
    /// <summary>
    /// Only exposed to other code through DodgeKiCost; nothing in this class spends it.
    /// </summary>
    [SerializeField] float dodgeKiCost = 5;

    public static CombatAnimationController Instance
    {
        get { return instance; }
    }

    public float DodgeKiCost
    {
        get
        {
            return dodgeKiCost;
        }
    }


    #region Unity

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[CombatAnimationController] CombatAnimationController has multiple instances and it should have only one.", this);
        }
    }

    void OnDestroy()
    {
        // Clearing only when this is the registered component keeps a destroyed duplicate from
        // wiping out the live instance.
        if (instance == this)
        {
            instance = null;
        }
    }

    #endregion

    #region Attack Facade

    /// <summary>
    /// Chosen from the optional arguments of ApplyAttackHitEffects and used to route the outcome,
    /// stun and damage rules.
    /// </summary>
    private enum AttackType
    {
        COMBAT,
        KIPOWER,
        SPECIAL_ATTACK
    }

    /// <summary>
    /// Returns NONE and does nothing when the target is already dead. Otherwise it returns the
    /// final outcome, which can differ from the first decision because a block that runs out of Ki
    /// becomes NORMAL. A projectileDamage above zero marks a ranged hit, which can never be parried
    /// and is only blocked by a defending target that can block projectiles.
    /// </summary>
    public CombatService.AttackResult ApplyAttackHitEffects(AbstractCharacterController actorController, AbstractCharacterController targetController, KiPowerBase kiPower = null, float stunDurationToApplyInTheTarget = 0f, float projectileDamage = 0f, SpecialAttackBase specialAttack = null)
    {
        CombatService.AttackResult attackResult;

        CharacterComponent target = targetController.GetCharacterComponent();
        CharacterComponent actor = actorController.GetCharacterComponent();

        if (!target.IsDead())
        {
            AttackType type;
            // A Ki power wins when both kiPower and specialAttack are given; with neither, the hit
            // is plain combat.
            if (kiPower != null)
            {
                type = AttackType.KIPOWER;
            }
            else if(specialAttack != null)
            {
                type = AttackType.SPECIAL_ATTACK;
            }
            else
            {
                type = AttackType.COMBAT;
            }

            bool isProjectileAttack = projectileDamage > 0;

            switch (type)
            {
                case AttackType.COMBAT:
                case AttackType.SPECIAL_ATTACK:
                    // Checks run in priority order, so an active defense beats any parry. A
                    // projectile that hits a defending target without CanBlockProjectile skips the
                    // block and, since projectiles cannot be parried, falls through to the
                    // automatic block or the target's own predefined result.
                    if (targetController.IsDefending() && (!isProjectileAttack || target.CanBlockProjectile))
                    {
                        attackResult = CombatService.AttackResult.BLOCK;
                    }
                    else if (target.CanPerfectParry(actorController.gameObject) && !isProjectileAttack)
                    {
                        attackResult = CombatService.AttackResult.PERFECT_PARRY;
                    }
                    else if (target.CanParry(actorController.gameObject) && !isProjectileAttack)
                    {
                        attackResult = CombatService.AttackResult.PARRY;
                    }
                    else if (targetController.CanAutomaticBlock()) //tiger claw
                    {
                        attackResult = CombatService.AttackResult.BLOCK;
                    }
                    else
                    {
                        // When no defense applies, the target's own rule picks the outcome for
                        // this attacker.
                        attackResult = target.GetPreDefinedAttackedResult(actor);
                    }

                    //Some special attacks have custom attack result
                    if (type == AttackType.SPECIAL_ATTACK)
                    {
                        if (attackResult == CombatService.AttackResult.BLOCK)
                        {
                            if(specialAttack != null && !specialAttack.CanBeBlocked())
                            {
                                attackResult = CombatService.AttackResult.NORMAL;
                            }
                        }
                        else if (attackResult == CombatService.AttackResult.PARRY
                            || attackResult == CombatService.AttackResult.PERFECT_PARRY)
                        {
                            if (specialAttack != null && !specialAttack.CanBeParried())
                            {
                                attackResult = CombatService.AttackResult.NORMAL;
                            }
                        }
                    }

                    break;
                case AttackType.KIPOWER:
                    // Ki powers bypass every defense check and land as NORMAL.
                    attackResult = CombatService.AttackResult.NORMAL;
                    break;
                default:
                    attackResult = CombatService.AttackResult.NORMAL;
                    break;
            }

            // A NONE from the target's rule is treated as NORMAL so the rest of the method still
            // has an outcome to act on.
            if (attackResult == CombatService.AttackResult.NONE)
            {
                Debug.LogWarning("[CombatAnimationController] attackResult should not be NONE on ApplyAttackHitEffects function.", this);
                attackResult = CombatService.AttackResult.NORMAL;
            }

            switch (attackResult)
            {
                case CombatService.AttackResult.PARRY:
                    actorController.GotParried();
                    break;
                case CombatService.AttackResult.PERFECT_PARRY:
                    actorController.GotParried();
                    // On top of the ordinary parry reaction, a perfect parry applies a stun effect
                    // of 4 to the attacker.
                    actorController.ApplyStunEffect(4f);
                    break;
                // A block, and any hit that is not parried, costs the target's melee weapon 1
                // durability; parries leave the weapon untouched.
                case CombatService.AttackResult.BLOCK:
                    targetController.DefendHit(actorController);
                    if (target.GetCurrentMeleeWeapon() != null)
                    {
                        target.GetCurrentMeleeWeapon().DealDurabilityDamage(1);
                    }
                    break;
                default:
                    if (target.GetCurrentMeleeWeapon() != null)
                    {
                        target.GetCurrentMeleeWeapon().DealDurabilityDamage(1);
                    }
                    break;
            }

            //Defining if this attack will stun the target
            if (type == AttackType.COMBAT
                && attackResult == CombatService.AttackResult.NORMAL
                )
            {
                if (!targetController.IsStunned() && Dice.getD100() < actor.SkillStun)
                {
                    stunDurationToApplyInTheTarget = 3;
                }
            }
            else if (type == AttackType.SPECIAL_ATTACK)
            {
                if (specialAttack != null)
                {
                    // Uniform roll between 0 and 1 against the stun chance: with a chance of 0.25,
                    // about one hit in four stuns for the attack's own duration, overriding the
                    // argument.
                    float rate = UnityEngine.Random.Range(0f, 1f);
                    if (rate < specialAttack.GetStunChance())
                    {
                        stunDurationToApplyInTheTarget = specialAttack.GetStunDuration();
                    }
                }
            }

            float damage;

            switch (type)
            {
                case AttackType.COMBAT:
                    // Combat and special attacks share the weapon or projectile formula, and
                    // special attacks then scale it by their multiplier; Ki powers compute damage
                    // from the outcome themselves.
                    damage = DefineCombatDamage(actor, target, attackResult, projectileDamage);
                    break;
                case AttackType.SPECIAL_ATTACK:
                    damage = DefineCombatDamage(actor, target, attackResult, projectileDamage);
                    damage *= specialAttack.GetDamageMultiplier();
                    break;
                case AttackType.KIPOWER:
                    damage = kiPower.GetDamage(attackResult);
                    break;
                default:
                    damage = 0;
                    Debug.LogWarning("[CombatAnimationController] Invalid AttackType: " + type, this);
                    break;
            }

            // Armor wears by the raw damage, before toughness reduces the amount applied to the
            // character.
            if (target.HasArmor())
            {
                target.GetArmor().DealDurabilityDamage(damage);
            }

            damage = CombatService.ModifyDamageByToughness(damage, target, attackResult);

            //Camera shake
            if (CameraShaker.Instance != null && TimeScaleManager.Instance.IsCurrentlyOnNormalSpeedType())
            {
                if (attackResult == CombatService.AttackResult.NORMAL)
                {
                    CameraShaker.Instance.Shake(CameraShakePresets.NormalHit);
                }
                else if (attackResult == CombatService.AttackResult.CRITICAL)
                {
                    CameraShaker.Instance.Shake(CameraShakePresets.PowerfulHit);
                }
                else if (attackResult == CombatService.AttackResult.BLOCK
                    || attackResult == CombatService.AttackResult.PARRY
                    || attackResult == CombatService.AttackResult.PERFECT_PARRY)
                {
                    CameraShaker.Instance.Shake(CameraShakePresets.DefendedHit);
                }
            }

            bool ignoreUnyielding = type == AttackType.KIPOWER || type == AttackType.SPECIAL_ATTACK;
            // Parries cost the target Ki equal to the damage instead of health.
            if (attackResult == CombatService.AttackResult.PARRY
                || attackResult == CombatService.AttackResult.PERFECT_PARRY)//He just blocked. No damage is taken
            {
                target.SubtractKi(damage);
            }
            else if (attackResult == CombatService.AttackResult.BLOCK) //He just defended
            {
                // A block costs Ki too, but when Ki cannot cover the damage the defense breaks.
                // Defending stops, equipment wears, the full damage hits health, and the outcome
                // becomes NORMAL for the feedback and combo steps below. Ki is still subtracted
                // afterwards, so with 8 Ki and 12 damage the target loses 12 health and 12 Ki.
                if(target.GetKi() < damage)
                {
                    HudManager.Instance.CreateFloatingText(target.gameObject, "Defense Failed!", Color.red, HudManager.FloatingTextType.Parry);
                    target.CharacterController.SetDefense(false);
                    DealEquipmentsDurabilityDamage(target);
                    target.DealDamage(damage, actorController.gameObject, ignoreUnyielding);
                    attackResult = CombatService.AttackResult.NORMAL;
                }
                
                target.SubtractKi(damage);
            }
            else
            {
                // Any other outcome wears each equipped helm, shoulder and armor piece by 1 and
                // damages health.
                DealEquipmentsDurabilityDamage(target);
                target.DealDamage(damage, actorController.gameObject, ignoreUnyielding);
            }
            
            // The stun duration is the one the caller passed unless a stun roll above replaced it.
            targetController.ReceiveAttack(stunDurationToApplyInTheTarget, actor);

            // Shows the damage after toughness has been applied.
            DrawUiFeedbackForAttack(attackResult, target, damage);

            //Kills the target, if it is dead
            if (target.IsDead())
            {
                targetController.Die();
                GameManager.Instance.NotifyKill(actorController, targetController);
            }

            // The attacker gains Ki for every hit on a living target, whatever the outcome, blocks
            // and parries included.
            actor.AddKi(kiRecoverBase / 100 * actor.TotalKi);

            // Combo and strike counters are tracked only for plain combat: a landed hit extends
            // the attacker's combo and a defended one resets it.
            if(type == AttackType.COMBAT)
            {
                if (attackResult != CombatService.AttackResult.BLOCK
                && attackResult != CombatService.AttackResult.PARRY
                && attackResult != CombatService.AttackResult.PERFECT_PARRY
                )
                {
                    actor.RegisterAttackHit();
                }
                else
                {
                    actor.ClearHitsCounter();
                }

                DrawUiFeedbackForComboHitsCounter(target.gameObject, actor.ComboHitsCounter);

                // Only NORMAL, CRITICAL and DEFENCELESS clear the target's strike counter; every
                // other outcome leaves it as it is.
                switch (attackResult)
                {
                    case CombatService.AttackResult.NORMAL:
                    case CombatService.AttackResult.CRITICAL:
                    case CombatService.AttackResult.DEFENCELESS:
                        target.ClearStrikeCounter();
                        break;
                }
            }
        }
        else
        {
            attackResult = CombatService.AttackResult.NONE;
        }

        return attackResult;
    }

    /// <summary>
    /// Deals damage to all currently equipped equipments.
    /// </summary>
    private void DealEquipmentsDurabilityDamage(CharacterComponent target)
    {
        // For helm, shoulder and armor in turn, only the first slot able to hold that type loses 1
        // durability, and an empty slot or an empty slot list is skipped.
        var helmList = target.Equipment.GetSlotsAbleToHoldItem(ItemData.SlotTypeEnum.Helm);
        if (helmList != null
            && helmList.Count > 0 && target.Equipment.Slots[helmList[0]] != null)
        {
            target.Equipment.Slots[helmList[0]].AttritionData.CurrentDurability -= 1;
        }

        var shoulderList = target.Equipment.GetSlotsAbleToHoldItem(ItemData.SlotTypeEnum.Shoulder);
        if (shoulderList != null
            && shoulderList.Count > 0 && target.Equipment.Slots[shoulderList[0]] != null)
        {
            target.Equipment.Slots[shoulderList[0]].AttritionData.CurrentDurability -= 1;
        }

        var armorList = target.Equipment.GetSlotsAbleToHoldItem(ItemData.SlotTypeEnum.Armor);
        if (armorList != null
            && armorList.Count > 0 && target.Equipment.Slots[armorList[0]] != null)
        {
            target.Equipment.Slots[armorList[0]].AttritionData.CurrentDurability -= 1;
        }
    }

    #endregion

    #region Damage formulars

    /// <summary>
    /// Picks the damage of a melee or projectile hit for the given outcome. A player's melee hit
    /// takes the amount the target defines for that player. A character in strike-down mode deals
    /// infinite damage when the target's health is below its threshold. Anything else runs the
    /// weapon damage, or the projectile's damage, through CombatService together with the outcome.
    /// </summary>
    public float DefineCombatDamage(CharacterComponent actor, CharacterComponent target, CombatService.AttackResult attackResult, float projectileDamage = 0f)
    {
        bool isProjectileAttack = projectileDamage > 0;

        float damage;
        if (actor.IsPlayer && !isProjectileAttack) //The player should have a custom damage defined at him
        {
            damage = target.GetPreDefinedDamage(actor);
        }
        else if (actor.IsOnStrikeDownMode && target.GetHealth() < actor.StrikeDownModeKiThreshold)
        {
            damage = float.PositiveInfinity;
        }
        else
        {
            float actorDamage;
            if (!isProjectileAttack)
            {
                actorDamage = actor.GetCurrentMeleeWeaponDamage(attackResult);
            }
            else
            {
                actorDamage = projectileDamage;
            }
            damage = CombatService.Instance.CalculateFinalDamageAppliedAttackResult(actor, target, attackResult, actorDamage);
        }

        return damage;
    }

    #endregion

    #region UI Feedback

    /// <summary>
    /// Damage numbers are rounded for display, so 12.6 shows as 13; block and parry texts show no
    /// number.
    /// </summary>
    private void DrawUiFeedbackForAttack(CombatService.AttackResult attackResult, CharacterComponent target, float damage)
    {
        switch (attackResult)
        {
            case CombatService.AttackResult.STEALTH_KILL:
                HudManager.Instance.CreateFloatingText(target.gameObject, Mathf.Round(damage).ToString(), HudManager.FloatingTextType.DamegeText);
                HudManager.Instance.CreateCombateSprite(target.gameObject, HudManager.CombatSpriteType.StealthKill);
                break;
            case CombatService.AttackResult.REAR:
                HudManager.Instance.CreateFloatingText(target.gameObject, "Rear Attack!\n" + Mathf.Round(damage), HudManager.FloatingTextType.DamegeText);
                break;
            case CombatService.AttackResult.PARRY:
                HudManager.Instance.CreateFloatingText(target.gameObject, "Parry!", HudManager.FloatingTextType.Parry);
                break;
            case CombatService.AttackResult.PERFECT_PARRY:
                HudManager.Instance.CreateFloatingText(target.gameObject, "Perfect Parry!", HudManager.FloatingTextType.Parry);
                break;
            case CombatService.AttackResult.BLOCK:
                HudManager.Instance.CreateFloatingText(target.gameObject, "Block!", HudManager.FloatingTextType.DamegeText);
                break;
            case CombatService.AttackResult.DEFENCELESS:
                HudManager.Instance.CreateFloatingText(target.gameObject, "Defenseless!\n" + Mathf.Round(damage), HudManager.FloatingTextType.DamegeText);
                break;
            case CombatService.AttackResult.CRITICAL:
                HudManager.Instance.CreateFloatingText(target.gameObject, Mathf.Round(damage).ToString(), HudManager.FloatingTextType.DamegeText);
                HudManager.Instance.CreateCombateSprite(target.gameObject, HudManager.CombatSpriteType.Critical);
                break;
            default:
                // NORMAL and any other unlisted outcome land here; a target under the parry
                // penalty gets a Counter Attack label.
                if(target.IsOverParryNegativeEffect())
                {
                    HudManager.Instance.CreateFloatingText(target.gameObject, "Counter Attack!\n" + Mathf.Round(damage), HudManager.FloatingTextType.DamegeText);
                }
                else
                {
                    HudManager.Instance.CreateFloatingText(target.gameObject, Mathf.Round(damage).ToString(), HudManager.FloatingTextType.DamegeText);
                }
                
                break;
        }
    }

    private void DrawUiFeedbackForComboHitsCounter(GameObject target, int comboHits)
    {
        // A single hit shows nothing, 2 hits show "2 hits", and 3 or more add the Ultra combo
        // label.
        if(comboHits > 1)
        {
            if(comboHits < 3)
            {
                HudManager.Instance.CreateFloatingText(target, comboHits + " hits", HudManager.FloatingTextType.Parry, 0.08f);
            }
            else
            {
                HudManager.Instance.CreateFloatingText(target, comboHits + " hits! Ultra combo!", HudManager.FloatingTextType.Parry, 0.08f);
            }
        }
    }

    #endregion
}
