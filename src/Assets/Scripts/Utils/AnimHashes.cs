/*
 * Animator names hashed once with Animator.StringToHash, so callers can use integer ids instead of
 * strings. Each hash depends on the exact, case-sensitive string, so renaming a parameter or tag
 * in the controller silently stops the match.
 */
using UnityEngine;

public static class AnimHashes
{
    public static readonly int AttackDirection = Animator.StringToHash("AttackDirection");
    public static readonly int AttackQuickDraw = Animator.StringToHash("AttackQuickDraw");
    public static readonly int AttackSpeedMultiplier = Animator.StringToHash("AttackSpeedMultiplier");
    public static readonly int AttackTrigger = Animator.StringToHash("AttackTrigger");
    /// <summary>
    /// Hashes the bare name, so it differs from ActionStateManager.BowLongPreparing, which hashes
    /// "Base Layer.BowLongPreparing".
    /// </summary>
    public static readonly int BowLongPreparing = Animator.StringToHash("BowLongPreparing");
    public static readonly int BowLongShooting = Animator.StringToHash("BowLongShooting");
    public static readonly int CombatLocomotionSpeedMultiplier = Animator.StringToHash("CombatLocomotionSpeedMultiplier");
    public static readonly int DefendBool = Animator.StringToHash("DefendBool");
    public static readonly int DefendHit = Animator.StringToHash("DefendHit");
    /// <summary>
    /// Like BowLongPreparing, this and the other names that also appear in ActionStateManager
    /// (Falling, FallShort, Jump, Parry) hash without a layer prefix, so the values in the two
    /// classes are not interchangeable.
    /// </summary>
    public static readonly int Dodge = Animator.StringToHash("Dodge");
    public static readonly int DrawSword = Animator.StringToHash("DrawSword");
    public static readonly int DyingBool = Animator.StringToHash("DyingBool");
    public static readonly int FallBig = Animator.StringToHash("FallBig");
    public static readonly int FallShort = Animator.StringToHash("FallShort");
    public static readonly int Falling = Animator.StringToHash("Falling");
    public static readonly int GotHit = Animator.StringToHash("GotHit");
    public static readonly int GotHitCombo = Animator.StringToHash("GotHitCombo");
    public static readonly int Grounded = Animator.StringToHash("Grounded");
    public static readonly int IdleCombatFloat = Animator.StringToHash("IdleCombatFloat");
    public static readonly int IdlePose = Animator.StringToHash("IdlePose");
    public static readonly int InCombat = Animator.StringToHash("InCombat");
    public static readonly int InteractionObjects = Animator.StringToHash("InteractionObjects");
    public static readonly int InteractionType = Animator.StringToHash("InteractionType");
    public static readonly int IsStun = Animator.StringToHash("IsStun");
    public static readonly int Jump = Animator.StringToHash("Jump");
    public static readonly int KiPowerInvoking = Animator.StringToHash("KiPowerInvoking");
    public static readonly int LongRangeType = Animator.StringToHash("LongRangeType");
    public static readonly int NormalLocomotionSpeedMultiplier = Animator.StringToHash("NormalLocomotionSpeedMultiplier");
    public static readonly int Parry = Animator.StringToHash("Parry");
    public static readonly int Praying = Animator.StringToHash("Praying");
    public static readonly int Rotating = Animator.StringToHash("Rotating");
    public static readonly int SheatheSword = Animator.StringToHash("SheatheSword");
    public static readonly int SpecialAttack = Animator.StringToHash("SpecialAttack");
    public static readonly int SpecialAttackCode = Animator.StringToHash("SpecialAttackCode");
    public static readonly int SpeedForward = Animator.StringToHash("SpeedForward");
    public static readonly int SpeedStrafe = Animator.StringToHash("SpeedStrafe");
    public static readonly int Walking = Animator.StringToHash("Walking");
    public static readonly int WeaponType = Animator.StringToHash("WeaponType");
    /// <summary>
    /// The last two hash strings differ from their field names: AttackTag is the hash of "Attack"
    /// and CombatLocomotionTag of "CombatLocomotion". Any name compared against them must be those
    /// strings.
    /// </summary>
    public static readonly int AttackTag = Animator.StringToHash("Attack");
    public static readonly int CombatLocomotionTag = Animator.StringToHash("CombatLocomotion");
}
