/*
 * Full-path hashes of animator states, made once from "Layer.State" strings. They match Animator
 * state info fullPathHash values only when layer and state names equal the controller's exactly.
 */
using UnityEngine;

public static class ActionStateManager
{
    /// <summary>
    /// The trailing dot is part of the layer prefix, so "Base Layer." + "Death" hashes "Base
    /// Layer.Death".
    /// </summary>
    private const string BASE_LAYER = "Base Layer.";
    private const string UPPER_BODY_LAYER = "UpperBody.";

    /// <summary>
    /// If a state or layer is renamed in the controller, its hash here simply stops matching and
    /// gives no error.
    /// </summary>
    public static readonly int DEATH = Animator.StringToHash(BASE_LAYER + "Death");
    public static readonly int DODGE = Animator.StringToHash(BASE_LAYER + "Dodge");
    public static readonly int HIT = Animator.StringToHash(BASE_LAYER + "Hit");
    public static readonly int STUN = Animator.StringToHash(BASE_LAYER + "Stun");
    public static readonly int PARRY = Animator.StringToHash(BASE_LAYER + "Parry");
    public static readonly int IDLE = Animator.StringToHash(BASE_LAYER + "Idle");
    public static readonly int IDLE_COMBAT = Animator.StringToHash(BASE_LAYER + "IdleCombat");
    public static readonly int RUN = Animator.StringToHash(BASE_LAYER + "Run");
    public static readonly int IDLE_TO_RUN = Animator.StringToHash(BASE_LAYER + "IdleToRun");
    public static readonly int RUN_TO_IDLE = Animator.StringToHash(BASE_LAYER + "RunToIdle");
    public static readonly int JUMP = Animator.StringToHash(BASE_LAYER + "Jump");
    public static readonly int FALLING = Animator.StringToHash(BASE_LAYER + "Falling");
    public static readonly int FALL_SHORT = Animator.StringToHash(BASE_LAYER + "FallShort");
    /// <summary>
    /// These three keep their mixed-case field names, but they hash the same way as the others.
    /// </summary>
    public static readonly int BowLongPreparing = Animator.StringToHash(BASE_LAYER + "BowLongPreparing");
    public static readonly int KiPowerInvokation = Animator.StringToHash(BASE_LAYER + "KiPowerInvokation");
    public static readonly int Victory = Animator.StringToHash(BASE_LAYER + "Victory");
    public static readonly int Defeat = Animator.StringToHash(BASE_LAYER + "Defeat");
    /// <summary>
    /// The only hash on the UpperBody layer, so it can match only that layer's state info, never
    /// the base layer's.
    /// </summary>
    public static readonly int SWORDSHEATHE = Animator.StringToHash(UPPER_BODY_LAYER + "SwordSheathe");
}
