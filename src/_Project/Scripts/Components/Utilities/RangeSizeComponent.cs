/*
 * Uses this object's mesh as an attack-range indicator for the parent character. It is sized to
 * the melee reach, or to a long-range weapon's range while that weapon is prepared, and it changes
 * colour when the locked enemy is within reach. Awake hooks the character's weapon events and the
 * controller's long-range events, and each of these goes through UpdateRangeSize to set
 * AttackRange and show or hide the renderer. Update grows the scale toward that range and compares
 * the squared distance to the locked enemy with the cached squared range. It changes the colour
 * and the enemy's lock indicator only when the in-range state flips.
 */
using UnityEngine;

public class RangeSizeComponent : MonoBehaviour {

    private const float SCALE_SPEED = 2f;
    /// <summary>
    /// Added to the character's melee range, so a melee range of 1.5 gives an indicator range of
    /// 2.65.
    /// </summary>
    private const float ATTACK_DISPLACEMENT = 1.15f;

    private CharacterComponent characterComponent;
    private AbstractCharacterController characterController;
    private MeshRenderer meshRenderer;

    private float attackRange;
    /// <summary>
    /// Kept in step with attackRange by the AttackRange setter, so Update can compare against
    /// sqrMagnitude without a square root.
    /// </summary>
    private float sqrAttackRange;
    private CharacterComponent lockCharacterComponent;
    private EnemyComponent lockEnemyComponent;

    /// <summary>
    /// Holds the last reported state so that the colour and indicator calls happen only on changes,
    /// not every frame.
    /// </summary>
    private bool isEnemyOnRange;

    private float AttackRange
    {
        get
        {
            return attackRange;
        }
        set
        {
            // For example, a range of 2.15 caches 4.6225.
            sqrAttackRange = value*value;
            attackRange = value;
        }
    }

	// Use this for initialization
	private void Awake () {

        meshRenderer = GetComponent<MeshRenderer>();
        characterComponent = GetComponentInParent<CharacterComponent>();
        characterController = GetComponentInParent<AbstractCharacterController>();

        if(characterComponent != null)
        {
            // Starts from the current melee weapon; a null weapon hides the indicator.
            UpdateRangeSize(characterComponent.GetCurrentMeleeWeapon());
            characterComponent.OnNewMeleeWeaponSet += UpdateRangeSize;

            if(characterController != null)
            {
                characterController.OnLongRangePreparationAction += OnLongRangePreparation; 
                characterController.OnClearLongRangeWeapon += OnUnprepareLongRangeWeapon;
            }
        }
	}





    private void UpdateRangeSize(WeaponBase weapon)
    {
        UpdateRangeSize(weapon, false);
    }
    /// <summary>
    /// isBow only chooses where the range comes from, while the weapon argument only decides
    /// whether the indicator is visible.
    /// </summary>
    private void UpdateRangeSize(WeaponBase weapon, bool isBow)
    {
        if(weapon != null)
        {
            if(isBow)
            {
                // Reads the range from the available long-range weapon's data, not from the weapon
                // argument.
                AttackRange = characterComponent.GetLongRangeWeaponAvailable().Item.WeaponData.Range;
            }
            else {
                AttackRange = (characterComponent.GetMeleeAttackRange() + ATTACK_DISPLACEMENT);
            }
            meshRenderer.enabled = true;
        }
        else {
            meshRenderer.enabled = false;
        }

    }


    private void OnUnprepareLongRangeWeapon()
    {
        // Clearing the long-range weapon hides the indicator rather than going back to melee
        // range; it shows again on the next melee weapon event.
        UpdateRangeSize(null);
    }
    private void OnLongRangePreparation()
    {
        UpdateRangeSize(characterComponent.GetLongRangeWeaponAvailable(),true);
    }



    // Update is called once per frame
    private void Update ()
    {
        // While hidden, all range checks are skipped, so the colour and the lock indicator keep
        // their last state.
        if(meshRenderer.enabled)
        {
            if(characterComponent.LockTarget != null)
            {
                // The factor is 2 × deltaTime, about 0.033 at 60 fps, so the scale closes roughly
                // 3% of the remaining gap each frame.
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * attackRange, SCALE_SPEED*Time.deltaTime);

                // On a new lock target, the previous enemy's indicator is switched off and the
                // in-range state is reset before the new target is tracked.
                if(lockCharacterComponent != characterComponent.LockTarget)
                {
                    lockCharacterComponent = characterComponent.LockTarget;
                    if(lockEnemyComponent != null)
                    {
                        lockEnemyComponent.ChangeLockTargetIndicatorState(false);
                        isEnemyOnRange = false;
                    }
                    // A lock target that is not an EnemyComponent gives null here and is handled
                    // by the else branch below.
                    lockEnemyComponent = (lockCharacterComponent as EnemyComponent);
                }
                if(lockEnemyComponent != null)
                {
                    // Example: with a cached squared range of 4.6225, an enemy 2 units away gives
                    // 4 and counts as in range.
                    if((lockEnemyComponent.transform.position - transform.position).sqrMagnitude < sqrAttackRange)
                    {
                        if(! isEnemyOnRange)
                        {
                            meshRenderer.material.SetColor("_Color", Color.red);
                            isEnemyOnRange = true;
                            lockEnemyComponent.ChangeLockTargetIndicatorState(true);
                        }
                    }
                    else if(isEnemyOnRange)
                    {
                        meshRenderer.material.SetColor("_Color", Color.white);
                        isEnemyOnRange = false;
                        lockEnemyComponent.ChangeLockTargetIndicatorState(false);

                    }
                }
                else {
                    // A locked target that is not an enemy keeps the indicator white.
                    isEnemyOnRange = false;
                    meshRenderer.material.SetColor("_Color", Color.white);

                }
            }
            else {
                // With no lock target, the indicator is reset to white on every frame.
                isEnemyOnRange = false;
                meshRenderer.material.SetColor("_Color", Color.white);
            }
        }
	
	}
}
