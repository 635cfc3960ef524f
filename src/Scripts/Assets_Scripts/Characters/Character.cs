/*
 * Holds a character's combat stats, perception ranges and three weapon slots, on top of the health
 * handling inherited from Healthable. Melee weapon choice runs through GetMeleeWeaponAvailable,
 * which checks the slots in priority order. SetCurrentMeleeWeapon then stores the choice,
 * subscribes to the weapon's OnBroken and raises OnNewMeleeWeaponSet. When the current weapon
 * breaks, the character asks its AbstractCharacterController (found on Awake) to alternate
 * weapons, which can lead back into the selection methods. Damage and reach for the current melee
 * weapon combine the character's own values with the weapon's data.
 */
using UnityEngine;
using System.Collections;
using System;

public class Character : Healthable {

    /// <summary>
    /// SetCurrentMeleeWeapon raises OnNewMeleeWeaponSet on every call, including when the weapon is
    /// null or is the same weapon again.
    /// </summary>
    public delegate void OnNewWeaponSetHandler(WeaponBase weapon);
    public event OnNewWeaponSetHandler OnNewMeleeWeaponSet;

    [Header("############### Character ###############")]
    [SerializeField] private string name;
    [SerializeField] private float attackPower = 60;
    /// <summary>
    /// This field is not serialized and starts at 1. GetCurrentMeleeWeaponDamage multiplies it with
    /// attackPower, so 0.5 halves melee damage.
    /// </summary>
    private float attackPowerModifier = 1f;
    [SerializeField] private int baseAttack = 50;
    [SerializeField] private int baseDefence = 25;
    [SerializeField] private float defencePower = 4;
    /// <summary>
    /// The Range attribute limits only the inspector slider to 1–10; the Toughness setter accepts
    /// any value.
    /// </summary>
    [SerializeField] [Range(1, 10)] private float toughness = 1f;
    [SerializeField] private float attackRange = 1f;

    [SerializeField] private string dialogueSpriteName;
    [SerializeField] private string buttonSpriteName;

    [SerializeField] private CharacterProfile profile;

    [SerializeField] private float attackerCriticalFactorMultiplier = 1f;
    [SerializeField] private int attackerCriticalRangeSubtract;
    /// <summary>
    /// This field is read-only from outside, through AttackerOpportunityFactorMultiplier.
    /// </summary>
    [SerializeField] private float attackerOpportunityFactorMultiplier5 = 4f;
    [SerializeField] private float extraAttackAngleRange = 0;
    public ArrayList skills = new ArrayList();
    public SkillType currentSkillType;

    //Aggro to Player
    [SerializeField] private float farDistanceView = 10f;
    [SerializeField] private float farAngleOfView = 50f;
    [SerializeField] private float closeDistanceView = 2f;
    [SerializeField] private float closeAngleOfView = 360f;
    [SerializeField] private float stealthCloseRangeModifier = 1f;
    [SerializeField] private float stealthFarRangeModifier = 1f;
    [SerializeField] private int stealthCloseDetectAngleSubtract = 0;

    /// <summary>
    /// In this class it is assigned only through SetCurrentMeleeWeapon, which keeps the OnBroken
    /// subscription pointing at whichever weapon is stored here.
    /// </summary>
    protected WeaponBase currentMeleeWeapon;
    public WeaponBase PrimaryWeapon { get; set; }
    public WeaponBase SecondaryWeapon { get; set; }
    public WeaponBase TerciaryWeapon { get; set; }

    [SerializeField] private GameObject leftHand;
    [SerializeField] private GameObject rightHand;
    [SerializeField] private GameObject waist;
    [SerializeField] private GameObject effectFXHolder;

    /// <summary>
    /// It is looked up once in InitializeOnAwake. OnCurrentMeleeWeaponBroken calls it directly, so
    /// a missing controller is only warned about at startup.
    /// </summary>
    protected AbstractCharacterController characterController;


    protected override void InitializeOnAwake()
    {
        base.InitializeOnAwake();
        characterController = GetComponent<AbstractCharacterController>();
        if(characterController == null)
        {
            Debug.LogWarning("[Character] No AbstractCharacterController component found on " + name, this);
        }
    }

    public int BaseAttack {
        get
        {
            return baseAttack;
        }
        set
        {
            baseAttack = value;
        }
    }

    public int BaseDefense {
        get
        {
            return baseDefence;
        }
        set
        {
            baseDefence = value;
        }
    }

    public float Toughness {
        get
        {
            return toughness;
        }
        set
        {
            toughness = value;
        }
    }

    public GameObject RightHand {
        get
        {
            return rightHand;
        }
    }

    public GameObject Waist
    {
        get
        {
            return waist;
        }
    }

    public float AttackPower
    {
        get
        {
            return attackPower;
        }
        set
        {
            attackPower = value;
        }
    }

    public float AttackPowerModifier
    {
        get
        {
            return attackPowerModifier;
        }
        set
        {
            attackPowerModifier = value;
        }
    }

    public float FarAngleOfView {
        get
        {
            return farAngleOfView;
        }
    }

    public float DistanceView {
        get
        {
            return farDistanceView;
        }
    }

    public float CloseDistanceView
    {
        get
        {
            return closeDistanceView;
        }
    }

    public float CloseAngleOfView
    {
        get
        {
            return closeAngleOfView;
        }
    }

    public float StealthCloseRangeModifier
    {
        get
        {
            return stealthCloseRangeModifier;
        }
        set
        {
            stealthCloseRangeModifier = value;
        }
    }

    public float StealthFarRangeModifier
    {
        get
        {
            return stealthFarRangeModifier;
        }
        set
        {
            stealthFarRangeModifier = value;
        }
    }

    public int StealthCloseDetectAngleSubtract
    {
        get
        {
            return stealthCloseDetectAngleSubtract;
        }
        set
        {
            stealthCloseDetectAngleSubtract = value;
        }
    }

    public int AttackerCriticalRangeSubtract
    {
        get
        {
            return attackerCriticalRangeSubtract;
        }
        set
        {
            attackerCriticalRangeSubtract = value;
        }
    }

    public float AttackerCriticalFactorMultiplier
    {
        get
        {
            return attackerCriticalFactorMultiplier;
        }
        set
        {
            attackerCriticalFactorMultiplier = value;
        }
    }

    public float AttackerOpportunityFactorMultiplier
    {
        get
        {
            return attackerOpportunityFactorMultiplier5;
        }
    }

    public float ExtraAttackAngleRange
    {
        get
        {
            return extraAttackAngleRange;
        }
        set
        {
            extraAttackAngleRange = value;
        }
    }

    public string ButtonSpriteName
    {
        get
        {
            return buttonSpriteName;
        }
        set
        {
            buttonSpriteName = value;
        }
    }

    public string DialogueSpriteName
    {
        get
        {
            return dialogueSpriteName;
        }
    }

    public GameObject EffectFXHolder
    {
        get
        {
            return effectFXHolder;
        }
        set
        {
            effectFXHolder = value;
        }
    }

    /// <summary>
    /// Slots are checked in the order primary, secondary, tertiary; ranged weapons and the except
    /// weapon are skipped. The primary and secondary slots must also not be broken, while tertiary
    /// is checked only for null, except and ranged type. Example: a broken primary sword and an
    /// intact secondary spear give the spear.
    /// </summary>
    private WeaponBase GetMeleeWeaponAvailable(WeaponBase except = null)
    {
        if (PrimaryWeapon != null && PrimaryWeapon != except && !(PrimaryWeapon is LongRangeWeapon) && !PrimaryWeapon.IsBroken()) {
            return PrimaryWeapon;
        }
        else if (SecondaryWeapon != null && SecondaryWeapon != except && !(SecondaryWeapon is LongRangeWeapon) && !SecondaryWeapon.IsBroken()) {
            return SecondaryWeapon;
        }
        else if (TerciaryWeapon != null && TerciaryWeapon != except && !(TerciaryWeapon is LongRangeWeapon))
        {
            return TerciaryWeapon;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// True only when both primary and secondary are MeleeWeapon instances (not merely non-ranged)
    /// and neither is broken; tertiary plays no part.
    /// </summary>
    public bool HasAllMeleeWeaponsAvailable()
    {
        return (PrimaryWeapon != null && (PrimaryWeapon is MeleeWeapon) && !PrimaryWeapon.IsBroken()) && (SecondaryWeapon != null && (SecondaryWeapon is MeleeWeapon) && !SecondaryWeapon.IsBroken());
    }

    /// <summary>
    /// Weapon type is ignored here, so an intact bow in the primary slot makes this false.
    /// </summary>
    public bool OnlyTerciaryWeaponAvailable()
    {
        return (PrimaryWeapon == null || PrimaryWeapon.IsBroken()) && (SecondaryWeapon == null || SecondaryWeapon.IsBroken());
    }

    public bool HasMeleeWeaponAvailable()
    {
        return GetMeleeWeaponAvailable() != null;
    }

    public void SetAvailableMeleeWeapon()
    {
        WeaponBase meleeWeaponAvailable = GetMeleeWeaponAvailable();
        if (meleeWeaponAvailable != null)
        {
            SetCurrentMeleeWeapon(meleeWeaponAvailable);
        }
    }

    /// <summary>
    /// Looks for a melee weapon other than the current one, but accepts the tertiary slot only when
    /// primary and secondary are both missing or broken. Example: primary is an intact bow and the
    /// current weapon is the secondary sword; the search skips the bow and the excluded sword and
    /// lands on tertiary. OnlyTerciaryWeaponAvailable is false because of the bow, so nothing
    /// changes.
    /// </summary>
    public void AlternateAvailableMeleeWeapon()
    {
        WeaponBase meleeWeaponAvailable = GetMeleeWeaponAvailable(currentMeleeWeapon);
        if (meleeWeaponAvailable != null)
        {
            if (meleeWeaponAvailable == TerciaryWeapon)
            {
                if (OnlyTerciaryWeaponAvailable())
                {
                    SetCurrentMeleeWeapon(meleeWeaponAvailable);
                }
            }
            else
            {
                SetCurrentMeleeWeapon(meleeWeaponAvailable);
            }
        }
    }

    /// <summary>
    /// The old weapon is unsubscribed before the field is overwritten; otherwise its later break
    /// would still trigger alternation. Passing null clears the current weapon without subscribing
    /// to anything.
    /// </summary>
    public void SetCurrentMeleeWeapon(WeaponBase weapon)
    {
        if (currentMeleeWeapon != null)
        {
            currentMeleeWeapon.Item.OnBroken -= OnCurrentMeleeWeaponBroken;
        }
        currentMeleeWeapon = weapon;
        if (currentMeleeWeapon != null) {
            currentMeleeWeapon.SetWielder(this);
            currentMeleeWeapon.Item.OnBroken += OnCurrentMeleeWeaponBroken;
        }
        if (OnNewMeleeWeaponSet != null) OnNewMeleeWeaponSet(weapon);
    }

    /// <summary>
    /// Runs from the stored weapon's OnBroken. Control goes back to the controller, which decides
    /// whether to call the selection methods above.
    /// </summary>
    protected virtual void OnCurrentMeleeWeaponBroken(Item item)
    {
        characterController.TryToAlternateBetweenMeleeWeapons();
    }

    public WeaponBase GetCurrentMeleeWeapon()
    {
        return currentMeleeWeapon;
    }

    /// <summary>
    /// With no current weapon this returns Unarmed instead of reading weapon data.
    /// </summary>
    public WeaponData.ClassEnum GetCurrentMeleeWeaponClassEnum()
    {
        if (currentMeleeWeapon != null)
        {
            return currentMeleeWeapon.Item.WeaponData.WeaponClass;
        }
        else
        {
            return WeaponData.ClassEnum.Unarmed;
        }
    }

    public void SetDefencePower(float value)
    {
        defencePower = value;
    }

    public float GetDefencePower()
    {
        return defencePower;
    }

    public void SetAttackRange(float value)
    {
        attackRange = value;
    }

    public float GetAttackRange()
    {
        return attackRange;
    }

    /// <summary>
    /// The character's own reach is added to the weapon's range, e.g. 1 + 1.5 = 2.5; without a
    /// weapon only the character's reach counts.
    /// </summary>
    public float GetMeleeAttackRange()
    {
        if (currentMeleeWeapon != null)
        {
            return attackRange + currentMeleeWeapon.Item.WeaponData.Range;
        }
        else
        {
            return attackRange;
        }
    }

    public SkillType getCurrentSkillType()
    {
        return currentSkillType;
    }

    public bool HasCurrentMeleeWeapon()
    {
        return currentMeleeWeapon != null;
    }

    /// <summary>
    /// Only primary and secondary are checked, in that order. A slot counts only if it is a
    /// LongRangeWeapon that is not broken and has ammunition; tertiary is never returned.
    /// </summary>
    public LongRangeWeapon GetLongRangeWeaponAvailable()
    {
        LongRangeWeapon weapon = (PrimaryWeapon != null) ? PrimaryWeapon as LongRangeWeapon : null;
        if (weapon != null && !weapon.IsBroken() && weapon.HasAmmunition())
        {
            return weapon;
        }
        else
        {
            weapon = (SecondaryWeapon != null) ? SecondaryWeapon as LongRangeWeapon : null;
            if (weapon != null && !weapon.IsBroken() && weapon.HasAmmunition())
            {
                return weapon;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Same slot order as GetLongRangeWeaponAvailable, without the broken and ammunition checks.
    /// </summary>
    public LongRangeWeapon GetLongRangeWeapon()
    {
        LongRangeWeapon weapon = (PrimaryWeapon != null) ? PrimaryWeapon as LongRangeWeapon : null;
        if (weapon != null)
        {
            return weapon;
        }
        else
        {
            weapon = (SecondaryWeapon != null) ? SecondaryWeapon as LongRangeWeapon : null;
            if (weapon != null)
            {
                return weapon;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Damage is attackPower × AttackPowerModifier × weapon damage, multiplied again by the
    /// weapon's CriticalFactor on a CRITICAL result. Example: 60 × 1 × 2 = 120, and a critical with
    /// factor 1.5 gives 180. Without a current weapon it logs an error and returns 0.
    /// </summary>
    public float GetCurrentMeleeWeaponDamage(CombatService.AttackResult attackResult)
    {
        float damage;
        if (currentMeleeWeapon != null)
        {
            damage = attackPower * AttackPowerModifier * currentMeleeWeapon.Item.WeaponData.Damage;
            if (attackResult == CombatService.AttackResult.CRITICAL)
            {
                damage *= currentMeleeWeapon.CriticalFactor;
            }
        }
        else
        {
            damage = 0f;
            Debug.LogError("[Character] currentWeapon is null!", this);
        }
        return damage;
    }

    /// <summary>
    /// Height is taken from the transform's local Y scale, not from renderer or collider bounds.
    /// </summary>
    public float getHeight()
    {
        return gameObject.transform.localScale.y;
    }

    /// <summary>
    /// Health is restored to a fifth of the total, e.g. 200 total gives 40.
    /// </summary>
    public void respawn()
    {
        SetHealth(TotalHealth / 5f);
    }

    public float GetFarDistanceView()
    {
        return farDistanceView;
    }

    public CharacterProfile getProfile()
    {
        return profile;
    }

    public void setProfile(CharacterProfile value)
    {
        profile = value;
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// All three slot graphics are hidden first so that only the given weapon is visible. The
    /// weapon itself must not be null, since it is used before any check.
    /// </summary>
    public void Wield(WeaponBase weapon)
    {
        if (PrimaryWeapon != null)
        {
            PrimaryWeapon.HideGraphicObject();
        }
        if (SecondaryWeapon != null)
        {
            SecondaryWeapon.HideGraphicObject();
        }
        if (TerciaryWeapon != null)
        {
            TerciaryWeapon.HideGraphicObject();
        }
        weapon.ShowGraphicObject();
        // Ranged weapons go to the left hand and everything else to the right. The weapon is
        // parented and snapped to the hand's position and rotation so it follows the hand.
        GameObject handToWield = (weapon is LongRangeWeapon) ? leftHand : rightHand;
        if (handToWield != null)
        {
            weapon.transform.parent = handToWield.transform;
            weapon.transform.position = handToWield.transform.position;
            weapon.transform.rotation = handToWield.transform.rotation;
        }
        else
        {
            Debug.LogError("[Character] handToWield is null, so it can't put weapon in there!", this);
        }
    }

    /// <summary>
    /// Counts as wielded only when the weapon's direct parent is one of the two hand objects; a
    /// weapon held deeper in the hand hierarchy would not match.
    /// </summary>
    public bool IsCurrentMeleeWeaponWielded()
    {
        return currentMeleeWeapon != null && currentMeleeWeapon.transform.parent != null && (currentMeleeWeapon.transform.parent == rightHand.transform || currentMeleeWeapon.transform.parent == leftHand.transform);
    }

    /// <summary>
    /// When selected in the editor, draws the far view distance as a red sphere.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, farDistanceView);
    }
}
