/*
 * Gives an inventory item its behaviour as it moves through a character's inventory: packing into
 * the backpack, quest packing, equipping, using and unequipping. Inspector flags choose which
 * built-in steps run on each move, and the matching callback fires afterwards. Awake caches
 * ItemData, but the other data components are found only when InitializeOtherDataReferences is
 * called, and the Setup and persistence methods need that first. Pack or QuestPack records the
 * owner and its components, which PlaceItem and the use path read later. Use checks quantity,
 * combat mode, wear, a nearby lock and a required item, then a coroutine spends a charge, runs the
 * effect, applies wear, triggers the lock and may destroy the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ItemData))]
public class Item : MonoBehaviour
{
    /// <summary>
    /// The flags below choose which built-in steps Pack, Equip, Use and Unequip run before they
    /// fire their callbacks.
    /// </summary>
    [SerializeField, Header("Actions:")]
    private bool deactivateOnPack;
    [SerializeField]private bool deactivateOnUnequip;
    [SerializeField] private bool doEffectOnEquip;
    /// <summary>
    /// When set, Use runs the quantity, effect, wear and key logic in GeneralUse; otherwise Use
    /// only fires OnUse.
    /// </summary>
    [SerializeField] private bool generaUse;
    [SerializeField] private bool placeOnPack;
    [SerializeField] private bool placeOnUnequip;
    [SerializeField] private bool undoEffectOnUnequip;
    [SerializeField] private bool useOnPack;
    

    GameObject owner;
    CharacterComponent ownerCharacterComponent;
    AbstractCharacterController ownerController;
    private Backpack ownerBackpack;
    private EquipmentManager ownerEquipment;

    /// <summary>
    /// Pack, QuestPack and Equip each set exactly one of these three flags. Unequip clears only the
    /// equipment flag and leaves the other two false.
    /// </summary>
    private bool isInsideBackpack;
    private bool isInsideBackpackQuest;
    private bool isInsideEquipment;

    /// <summary>
    /// Chosen by GeneralUse and read by CoroutineGeneralUse, which activates it after the use
    /// finishes.
    /// </summary>
    private KeyToActivateLogic targetKeyToActivateLogic;

    private ItemData itemData;
    private AttritionData attritionData;
    private DependenceData dependenceData;
    private EffectData effectData;
    private WeaponData weaponData;
    private ExtraSlotsData extraSlotsData;
    private KeyLogicActivationData keyLogicActivationData;
    /// <summary>
    /// Every AbstractItemData component on this object. It is filled only by
    /// InitializeOtherDataReferences and is null until then.
    /// </summary>
    private AbstractItemData[] datas;

    #region Properties

    public GameObject Owner { get => owner; }
    public CharacterComponent OwnerCharacterComponent { get => ownerCharacterComponent; }
    public Backpack OwnerBackpack { get => ownerBackpack; }
    public EquipmentManager OwnerEquipment { get => ownerEquipment; }
    public ItemData ItemData { get => itemData; }
    public AttritionData AttritionData { get => attritionData; }
    public DependenceData DependenceData { get => dependenceData;}
    public EffectData EffectData { get => effectData; }
    public WeaponData WeaponData { get => weaponData; }
    public ExtraSlotsData ExtraSlotsData { get => extraSlotsData;}
    public KeyLogicActivationData KeyLogicActivationData { get => keyLogicActivationData; }
    public AbstractItemData[] Datas { get => datas;}
    /// <summary>
    /// EquipmentManager.Equip sets this to the equipment slot the item went into, and
    /// DetachFromOwner sets it back to null.
    /// </summary>
    public int? SlotIndex { get; set; }

    #endregion

    #region Callbacks

    /// <summary>
    /// Each callback fires after the built-in steps of its action. OnBroken and OnWeakened are
    /// raised from the use coroutine and receive this item.
    /// </summary>
    public Action OnInstantiated;
    public Action OnPack;
    public Action OnEquip;
    public Action OnUse;
    public Action OnUnequip;
    public Action<Item> OnBroken;
    public Action<Item> OnWeakened;

    #endregion

    private void Awake()
    {
        itemData = GetComponent<ItemData>();
    }

    /// <summary>
    /// Must run before SetupMatrixData, SetupInstanceData or GeneratePersistenceData, because those
    /// iterate datas and Array.ForEach throws on a null array.
    /// </summary>
    public void InitializeOtherDataReferences()
    {
        attritionData = GetComponent<AttritionData>();
        dependenceData = GetComponent<DependenceData>();
        effectData = GetComponent<EffectData>();
        weaponData = GetComponent<WeaponData>();
        extraSlotsData = GetComponent<ExtraSlotsData>();
        keyLogicActivationData = GetComponent<KeyLogicActivationData>();

        datas = GetComponents<AbstractItemData>();
    }

    public void Instantiated()
    {
        if (OnInstantiated != null)
        {
            OnInstantiated.Invoke();
        }
    }

    // Logic triggers:
    public void Pack(GameObject theOwner)
    {
        owner = theOwner;
        ownerCharacterComponent = owner.GetComponent<CharacterComponent>();
        ownerController = owner.GetComponent<AbstractCharacterController>();
        ownerBackpack = theOwner.GetComponent<Backpack>();
        ownerEquipment = theOwner.GetComponent<EquipmentManager>();

        isInsideBackpack = true;
        isInsideBackpackQuest = false;
        isInsideEquipment = false;

        if (deactivateOnPack)
        {
            DeactivateItemGameObject();
        }

        if (placeOnPack)
        {
            PlaceItem();
        }

        if (useOnPack)
        {
            Use();
        }

        if (OnPack != null)
        {
            OnPack.Invoke();
        }
    }

    /// <summary>
    /// Always deactivates the item and parents it to the owner, whatever the inspector flags say.
    /// It fires no callback.
    /// </summary>
    public void QuestPack(GameObject theOwner)
    {
        owner = theOwner;
        ownerCharacterComponent = owner.GetComponent<CharacterComponent>();
        ownerController = owner.GetComponent<AbstractCharacterController>();
        ownerBackpack = theOwner.GetComponent<Backpack>();
        ownerEquipment = theOwner.GetComponent<EquipmentManager>();

        isInsideBackpack = false;
        isInsideBackpackQuest = true;
        isInsideEquipment = false;

        DeactivateItemGameObject();
        PlaceItem();
    }

    /// <summary>
    /// Equip does not set the owner fields, so an item equipped without first being packed has no
    /// owner for effects or placement.
    /// </summary>
    public void Equip()
    {
        isInsideBackpack = false;
        isInsideBackpackQuest = false;
        isInsideEquipment = true;

        if (doEffectOnEquip)
        {
            DoEffectOnEquip();
        }

        if (OnEquip != null)
        {
            OnEquip.Invoke();
        }
    }


    public void Use()
    {
        if (generaUse)
        {
            GeneralUse();
        }

        if (OnUse != null)
        {
            OnUse.Invoke();
        }
    }

    /// <summary>
    /// The effect is undone before the object is deactivated or re-parented.
    /// </summary>
    public void Unequip()
    {
        isInsideEquipment = false;

        if (undoEffectOnUnequip)
        {
            UndoEffectOnUnequip();
        }

        if (deactivateOnUnequip)
        {
            DeactivateItemGameObject();
        }

        if (placeOnUnequip)
        {
            PlaceItem();
        }

        if (OnUnequip != null)
        {
            OnUnequip.Invoke();
        }
    }

    /// <summary>
    /// Clears the owner, the backpack, the equipment and the slot index. The cached character
    /// component and controller are left as they were.
    /// </summary>
    public void DetachFromOwner()
    {
        owner = null;
        ownerBackpack = null;
        ownerEquipment = null;
        SlotIndex = null;
    }

    /// <summary>
    /// Passes the same dictionary to every data component, and each one reads what it needs from
    /// it.
    /// </summary>
    public void SetupMatrixData(Dictionary<string, string> data)
    {
        Array.ForEach(Datas, (AbstractItemData abstractItemData) => { abstractItemData.SetupMatrixData(data);});
    }

    public void SetupInstanceData(Dictionary<string, string> instanceDataDictionary)
    {
        Array.ForEach(Datas, (AbstractItemData abstractItemData) => { abstractItemData.SetupInstanceData(instanceDataDictionary); });
    }

    /// <summary>
    /// All data components write into one shared dictionary, which is then returned.
    /// </summary>
    public Dictionary<string, string> GeneratePersistenceData()
    {
        Dictionary<string, string> instanceData = new Dictionary<string, string>();

        Array.ForEach(Datas, (AbstractItemData abstractItemData) => { abstractItemData.GeneratePersistenceData(instanceData);});

        return instanceData;
    }

    public bool IsInsideEquipment()
    {
        return isInsideEquipment;
    }

    public bool IsInsideBackpack()
    {
        return isInsideBackpack;
    }

    public bool IsInsideBackpackQuest()
    {
        return isInsideBackpackQuest;
    }

    #region Partial logic of use method

    /// <summary>
    /// Each check runs only while hasAllDependencies is still true, so the first failing check
    /// skips all the later ones. With UseQuantity on, Quantity must be above 0; with it off, the
    /// quantity check always passes.
    /// </summary>
    private void GeneralUse()
    {
        bool hasAllDependencies = (ItemData.UseQuantity && ItemData.Quantity > 0) || !ItemData.UseQuantity;

        // The combat restriction applies only when the owner has a CharacterComponent and is in
        // combat mode.
        if (hasAllDependencies && ownerCharacterComponent != null && ownerCharacterComponent.InCombatMode)
        {
            if (!itemData.CanBeUsedInCombat)
            {
                hasAllDependencies = false;
                Debug.Log("[Item]This item cant be used in combate mode.", this);
            }
        }

        if (hasAllDependencies && AttritionData != null && AttritionData.IsBroken)
        {
            hasAllDependencies = false;
        }

        // Reset before every attempt, so an earlier use's lock is never reused.
        targetKeyToActivateLogic = null;
        if (hasAllDependencies && KeyLogicActivationData != null)
        {
            // Looks for an object within ActivationRadius of the owner that matches this item's
            // key. If none is found, the use fails and a top notification is shown for 2.5
            // seconds.
            targetKeyToActivateLogic = GameManager.Instance.FindKeyToActivateLogicObject(Owner.transform, KeyLogicActivationData.ActivationRadius, KeyLogicActivationData.Key);
            if (targetKeyToActivateLogic == null)
            {
                Debug.Log("CANT BE USED. There is no expected ActivatedBy object around!");
                NotifyManager.Instance.ShowTopNotification("No lock found in your reach", 2.5f);
                hasAllDependencies = false;
            }
        }

        if (hasAllDependencies && DependenceData != null)
        {
            Item item;
            // TryGetItemById searches the owner's backpack first and then the equipment, so the
            // required item only has to be held somewhere. That item's own Use runs right away,
            // with its own checks.
            bool itemIsEquipped = OwnerEquipment.TryGetItemById(DependenceData.DependenceItemId, out item);
            if (itemIsEquipped)
            {
                item.Use();
            }
            else
            {
                hasAllDependencies = false;
            }
        }

        if (hasAllDependencies)
        {
            if (this.ItemData.PlayAnimationWhenUsing)
            {
                // The animation coroutine runs alongside the use coroutine and does not delay it.
                StartCoroutine(CoroutineOwnerInteractionAnimation());
            }
            StartCoroutine(CoroutineGeneralUse());
        }
    }

    /// <summary>
    /// Holds the interaction animation for one second and then stops it. It relies on
    /// ownerController, which Pack or QuestPack sets.
    /// </summary>
    private IEnumerator CoroutineOwnerInteractionAnimation()
    {
        ownerController.PlayInteractionAnimation(AbstractCharacterController.InteractionType.PullAndPushObjects);
        yield return new WaitForSeconds(1f);
        ownerController.StopInteractionAnimation();
    }

    private IEnumerator CoroutineGeneralUse()
    {
        bool destroyItem = false;

        // The item leaves its slot as soon as its last charge is spent, but it is destroyed only
        // at the end. This lets the effect coroutine and the key activation still run with the
        // owner set. For example, Quantity 1 drops to 0, so the item is unequipped or unpacked and
        // destroyItem is set.
        if (ItemData.UseQuantity)
        {
            ItemData.Quantity -= 1;

            if (ItemData.Quantity <= 0)
            {
                if (IsInsideEquipment())
                {
                    OwnerEquipment.Unequip(this);
                }
                else if (IsInsideBackpack())
                {
                    OwnerBackpack.Unpack(this);
                }

                destroyItem = true;
            }
        }

        // The effect runs only if its id is non-empty, is not "None" and is registered in
        // EffectsDoFunc. Any other id silently skips the effect.
        if (EffectData != null && !string.IsNullOrEmpty(EffectData.EffectId) && EffectData.EffectId != "None" && ItemEffects.EffectsDoFunc.ContainsKey(EffectData.EffectId))
        {
            // Notify HUD:
            if (HudManager.Instance != null && effectData.Duration > 0)
            {
                HudManager.Instance.CreateUiItemEffectActivated(itemData.SpriteIconName, effectData.Duration);
            }
            Func<string, string, string, GameObject, IEnumerator> effectDoFunc = ItemEffects.EffectsDoFunc[EffectData.EffectId];
            // Waits for the effect coroutine to finish before wear is applied.
            yield return StartCoroutine(effectDoFunc(EffectData.Arg0, EffectData.Arg1, EffectData.Arg2, Owner));
        }

        if (AttritionData != null)
        {
            // Evaluated before durability is lowered, and only when the item is not already
            // flagged as weakened.
            if (OnWeakened != null && !AttritionData.IsWeakened && AttritionData.BreakPoint >= (AttritionData.CurrentDurability - 1f / AttritionData.Durability))
            {
                OnWeakened(this);
            }

            AttritionData.CurrentDurability -= 1;
            float percent = AttritionData.CurrentDurability / AttritionData.Durability;
            // When the ratio of remaining to total durability reaches the break point or drops
            // below it, durability is forced to 0 and the item is flagged as broken. After that,
            // GeneralUse rejects every further use.
            if (percent <= AttritionData.BreakPoint)
            {
                AttritionData.CurrentDurability = 0;
                AttritionData.IsBroken = true;

                if (OnBroken != null)
                {
                    OnBroken(this);
                }
            }
        }

        // targetKeyToActivateLogic is not null here, because GeneralUse starts this coroutine only
        // after finding a target whenever KeyLogicActivationData is present. The target's own test
        // decides whether it activates.
        if (KeyLogicActivationData != null && targetKeyToActivateLogic.IsLogicActivationTestSuccessfull(this))
        {
            targetKeyToActivateLogic.Activate();
        }

        if (destroyItem)
        {
            Destroy(gameObject);
        }

        yield return null;
    }

    private void DeactivateItemGameObject()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks up EffectsDoFunc by the id with no registration check, so the effect id must be
    /// present in the dictionary.
    /// </summary>
    private void DoEffectOnEquip()
    {
        if (effectData != null)
        {
            StartCoroutine(ItemEffects.EffectsDoFunc[effectData.EffectId](effectData.Arg0, effectData.Arg1, effectData.Arg2, Owner));
        }
    }

    private void UndoEffectOnUnequip()
    {
        if (effectData != null)
        {
            // Needs a matching entry in EffectsUndoFunc for the same effect id.
            StartCoroutine(ItemEffects.EffectsUndoFunc[effectData.EffectId](EffectData.Arg0, EffectData.Arg1, EffectData.Arg2, Owner));
        }
    }

    /// <summary>
    /// Requires Owner to be set. The item ends up at the owner's origin as a child of the owner.
    /// </summary>
    private void PlaceItem()
    {
        transform.parent = Owner.transform;
        transform.localPosition = Vector3.zero;
    }
    #endregion
}
