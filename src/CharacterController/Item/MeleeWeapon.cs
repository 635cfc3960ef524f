/*
 * Melee weapon that limits attacks to eight directions and finds targets inside a cone around the
 * wielder's facing. A static table maps each AttackDirection to a 2D reference vector. Awake
 * builds an angle limit for each direction from inspector data, and ItemOnInstantiated marks which
 * directions the weapon class allows. The direction queries choose among those flags.
 * CheckAttackRangeToCauseDamage and CanHit use the current direction's angle limit to decide hits,
 * with hit effects and wear applied through WeaponBase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SpecialAttack;

public class MeleeWeapon : WeaponBase {

    /// <summary>
    /// The values index both availableAttackDirections and directionReferenceVectors. Total is a
    /// count, not a direction.
    /// </summary>
    public enum AttackDirection {
		Down,
        Up,
        Left,
        Right,
        DownLeft,
        DownRight,
        UpLeft,
        UpRight,
        Total
    }

    /// <summary>
    /// Inspector entry giving one direction its allowed angle, in degrees, away from the wielder's
    /// forward.
    /// </summary>
    [Serializable]
    private struct AttackDirectionData {
        public AttackDirection attackDirection;
        public float angleRange;
    }

    /// <summary>
    /// Shared by all instances and indexed by AttackDirection value. The diagonals are not
    /// normalized, which Vector2.Angle does not need.
    /// </summary>
    protected static List<Vector2> directionReferenceVectors;

    [SerializeField]
    private List<AttackDirectionData> attackDirectionAngles;
    /// <summary>
    /// Filled in Awake with a key for each of the eight directions.
    /// </summary>
    private Dictionary<AttackDirection, float> dictionaryDirectionAngle;
    /// <summary>
    /// One flag per direction, set from the weapon class. It stays null until ItemOnInstantiated
    /// runs, so the direction queries need that call first.
    /// </summary>
    private bool[] availableAttackDirections;

    /// <summary>
    /// Raised once for each locked target whose dodge prevented the hit.
    /// </summary>
    public Action OnAttackBeDodged;

    /// <summary>
    /// Entries are added in enum order because their position is the lookup key.
    /// </summary>
    static MeleeWeapon() {
        if (directionReferenceVectors == null) {
            directionReferenceVectors = new List<Vector2>();
            // This order must be the same as enum AttackDirection.
            directionReferenceVectors.Add( new Vector2( 0, -1) ); // Down
            directionReferenceVectors.Add( new Vector2( 0,  1) ); // Up
            directionReferenceVectors.Add( new Vector2(-1,  0) ); // Left
            directionReferenceVectors.Add( new Vector2( 1,  0) ); // Right
            directionReferenceVectors.Add( new Vector2(-1, -1) ); // DownLeft
            directionReferenceVectors.Add( new Vector2( 1, -1) ); // DownRight
            directionReferenceVectors.Add( new Vector2(-1,  1) ); // UpLeft
            directionReferenceVectors.Add( new Vector2( 1,  1) ); // UpRight
        }
    }

    /// <summary>
    /// base.Awake wires the Item callbacks, including this class's override of ItemOnInstantiated
    /// that fills the direction flags.
    /// </summary>
    public override void Awake() {
        base.Awake();
        dictionaryDirectionAngle = new Dictionary<AttackDirection, float>();
        // For each direction the first matching inspector entry wins and later duplicates are
        // ignored. Directions with no entry get 60 degrees.
        for (int i = 0; i < (int)AttackDirection.Total; i++) {
            AttackDirection dir = (AttackDirection)i;
            bool found = false;
            if (attackDirectionAngles != null) {
                for (int j = 0; j < attackDirectionAngles.Count && found == false; j++) {
                    AttackDirectionData adata = attackDirectionAngles[j];
                    if (adata.attackDirection == dir) {
                        dictionaryDirectionAngle.Add(dir, attackDirectionAngles[j].angleRange);
                        found = true;
                    }
                }
            }
            if (found == false) dictionaryDirectionAngle.Add(dir, 60);                
        }
    }

    /// <summary>
    /// Hides the graphic through the base first, then fills the direction flags from WeaponData.
    /// </summary>
    protected override void ItemOnInstantiated() {
        base.ItemOnInstantiated();
        this.InitializeAvailableAttackDirections();
        // Checks that the enum and the reference vector list stay the same size, since both are
        // indexed by the same value.
        if (directionReferenceVectors.Count != availableAttackDirections.Length) {
            Debug.LogError("[WeaponComponent] Number of elements should be the same in both list/arrays.", this);
        }
    }

    private void InitializeAvailableAttackDirections() {
        // Every class handled below enables all eight directions. An unhandled class leaves all of
        // them false, which makes GetNearestAttackDirectionAvailable fall back to Down.
        availableAttackDirections = new bool[(int)AttackDirection.Total];
        for (int i = 0; i < availableAttackDirections.Length; i++) availableAttackDirections[i] = false;
        switch(Item.WeaponData.WeaponClass) {
            case WeaponData.ClassEnum.OneHandedSwift:
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                break;
            case WeaponData.ClassEnum.TwoHandedSwift:
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                break;
            case WeaponData.ClassEnum.OneHandedBulky:
                // For now same as Broalsword, but this is a test and not the final.
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                break;
            case WeaponData.ClassEnum.TwoHandedBulky:
                // By default heavier weapons (broadswords) can be attacked in all directions.
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                break;
            case WeaponData.ClassEnum.Spear:
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                break;
            case WeaponData.ClassEnum.Polearm:
                // For now the default is same as broacdsword. This is not the target but want to test this later.
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                break;
            case WeaponData.ClassEnum.Staff:
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                break;
            case WeaponData.ClassEnum.Bastard:
                availableAttackDirections[(int)AttackDirection.Left] = true;
                availableAttackDirections[(int)AttackDirection.Right] = true;
                availableAttackDirections[(int)AttackDirection.Down] = true;
                availableAttackDirections[(int)AttackDirection.Up] = true;
                availableAttackDirections[(int)AttackDirection.UpLeft] = true;
                availableAttackDirections[(int)AttackDirection.UpRight] = true;
                availableAttackDirections[(int)AttackDirection.DownLeft] = true;
                availableAttackDirections[(int)AttackDirection.DownRight] = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Values at or past Total, such as Total itself, log an error and return false instead of
    /// indexing out of range.
    /// </summary>
    public bool IsAvailableAttackDirection(AttackDirection inputDirection) {
        bool result;
        int index = (int)inputDirection;
        if (index < availableAttackDirections.Length) {
            result = availableAttackDirections[index];
        }
        else {
            result = false;
            Debug.LogError("[WeaponComponent] AttackDirection given ("+inputDirection+") is invalid.", this);
        }
        return result;
    }

    public AttackDirection PickRandomAvailableAttackDirection() {
        // Integer Random.Range excludes the upper bound, so this gives 0 to 7.
        int randomDirectionIndex = UnityEngine.Random.Range(0, availableAttackDirections.Length);
        int currentDirectionIndex = randomDirectionIndex;
        if (currentDirectionIndex >= availableAttackDirections.Length) currentDirectionIndex = 0;
        while (availableAttackDirections[currentDirectionIndex] == false && currentDirectionIndex != randomDirectionIndex) {
            currentDirectionIndex++;
            if (currentDirectionIndex >= availableAttackDirections.Length) currentDirectionIndex = 0;
        }
        return (AttackDirection)currentDirectionIndex;
    }

    public AttackDirection GetNearestAttackDirectionAvailable(Vector2 inputDirection) {
        float smallestAngle = float.PositiveInfinity;
        int directionResult = -1;
        // Keeps the enabled direction whose reference vector makes the smallest angle with the
        // input. Ties keep the lower enum value because the comparison is strict. For input (1,
        // -0.2), Right is about 11 degrees away and DownRight about 34, so Right wins.
        for (int i = 0; i < availableAttackDirections.Length; i++) {
            if (availableAttackDirections[i] == true) {
                float anAngle = Vector2.Angle(inputDirection, directionReferenceVectors[i]);
                if (anAngle < smallestAngle) {
                    directionResult = i;
                    smallestAngle = anAngle;
                }
            }
        }
        AttackDirection result;
        // directionResult stays -1 only when no direction is enabled, and Down is then returned
        // with an error.
        if (directionResult >= 0) {
            result = (AttackDirection)directionResult;
        }
        else {
            Debug.LogError("[WeaponComponent] Could not find AttackDirection close to input given!", this);
            result = AttackDirection.Down;
        }
        return result;
    }

    /// <summary>
    /// The optional special attack only matters for whether a dodge can avoid the hit.
    /// </summary>
    public void CheckAttackRangeToCauseDamage(SpecialAttackBase specialAttack = null) {
        // Gathers every character collider within melee range of the wielder. The angle check
        // below narrows this sphere to a cone.
        Collider[] colliders = Physics.OverlapSphere(wielder.transform.position, wielder.GetMeleeAttackRange(), BushidoCollision.AllCharactersLayer);
        bool stillConsider = true;
        for (int i = 0; i < colliders.Length && stillConsider != false; i++) {
            // Colliders that carry the wielder's own tag are skipped.
            if (colliders[i].gameObject.tag != wielder.gameObject.tag &&
                IsWithinAngleRangeOfCurrentAttackDirection(colliders[i].transform)) {
                CharacterComponent agent = colliders[i].gameObject.GetComponent<CharacterComponent>();
                // Only targets for which HasLockTargetOf is true go further.
                if(wielder.HasLockTargetOf(agent)) {

                    AbstractCharacterController agentController = agent.gameObject.GetComponent<AbstractCharacterController>();
                    
                    // A hit lands when the target is not in evasion time, can take hits while
                    // dodging, or faces a special attack that cannot be dodged. Otherwise the
                    // dodge callback fires.
                    if (agentController.IsOnEvasionTime() == false || agentController.CanTakeHitOnDodge ||
                        (specialAttack != null && specialAttack.CanBeDodged() == false)) {
                        CombatAnimationController.Instance.ApplyAttackHitEffects(wielderController, agentController, 
                                                                  null,0,0,specialAttack);
                        // Without CanHitMultipleEnemies the loop stops after the first hit, and
                        // each hit costs one durability.
                        if (wielder.CanHitMultipleEnemies == false) stillConsider = false;
                        DealDurabilityDamage(1);
                    }
                    else if (OnAttackBeDodged != null) {
                         OnAttackBeDodged();
                     }
                    
                    
                }
            }
        }
    }
    
    public bool IsWithinAngleRangeOfCurrentAttackDirection(Transform otherObject) {
        Vector3 deltaPositionVector = otherObject.position - wielder.transform.position;
        // Vector3.Angle is unsigned and at most 180, so this measures how far the target is from
        // the wielder's forward on any side. The attack direction only chooses the limit. With a
        // 60 degree range and 10 extra, targets up to 70 degrees off forward pass.
        float angle = Vector3.Angle(wielder.transform.forward, deltaPositionVector);
        // The current direction comes from the wielder's controller, not from this weapon.
        AttackDirection currentDirection = wielderController.GetCurrentAttackDirection();
        float angleRange = dictionaryDirectionAngle[currentDirection];
        return Mathf.Abs(angle) < angleRange + wielder.ExtraAttackAngleRange;
    }

    /// <summary>
    /// Unlike CheckAttackRangeToCauseDamage, this ignores tags, lock targets and dodging, and tests
    /// only distance and angle.
    /// </summary>
    public override bool CanHit(Transform target) {
        bool canHit;
        if (wielder != null) {
            // Compares squared distances to avoid a square root. Since 2.35 is added to the
            // squared range, a range of 2 allows distances under about 2.52.
            float aRange = wielder.GetMeleeAttackRange();
            aRange *= aRange;
            float deltaPosition = (wielder.transform.position - target.position).sqrMagnitude;
            aRange += 2.35f;
            if (deltaPosition < aRange)
                canHit = IsWithinAngleRangeOfCurrentAttackDirection(target);
            else
                canHit = false;
        }
        else {
            Debug.LogWarning("[WeaponComponent] wielder is null on CanHit call!", this);
            canHit = false;
        }
        return canHit;
    }
}
