/*
 * Shared base for weapons attached to an Item. Awake takes the Item on the same object and
 * installs its overridable handlers as the Item's instantiate, pack, equip and unequip callbacks.
 * Those handlers hide the weapon graphic and record or clear the weapon in the owner Character's
 * PrimaryWeapon, SecondaryWeapon or TerciaryWeapon. SetWielder stores the character and controller
 * that subclasses read for range, aim and attack stats. DealDurabilityDamage wears down the Item's
 * attrition data.
 */
using UnityEngine;

[RequireComponent(typeof(Item))]
public abstract class WeaponBase : MonoBehaviour {
	
	/// <summary>
	/// Indexed by WeaponData.GraphicObjectId, so that id has to fall inside this array. The show
	/// and hide methods tolerate a null entry.
	/// </summary>
	[SerializeField] private WeaponGraphicController[] graphicObjects;
	
	protected Item item;
	public Item Item {
		get { return item; }
	}

	/// <summary>
	/// Set by SetWielder and read by subclasses for position, range and attack values.
	/// </summary>
	protected CharacterComponent wielder;
	protected AbstractCharacterController wielderController;

    public float CriticalFactor {
        get {
            return Item.WeaponData.Critical;
        }
    }

	protected WeaponBase() {
		
	}

    public WeaponGraphicController GetGraphicController() {
        return graphicObjects[Item.WeaponData.GraphicObjectId];
    }

	public virtual void Awake() {
		
		item = GetComponent<Item>();
		
		// Plain assignment replaces any handler already stored in these delegates rather than
		// adding to it.
		Item.OnInstantiated = ItemOnInstantiated;
		Item.OnPack = ItemOnPack;
		Item.OnEquip = ItemOnEquip;
		Item.OnUnequip = ItemOnUnequip;

	}
	
	protected virtual void ItemOnInstantiated() {
		this.HideGraphicObject();
	}
	
	protected virtual void ItemOnPack() {
		this.HideGraphicObject();
	}
    
	protected virtual void ItemOnEquip() {
		Character character = Item.Owner.GetComponent<Character>();
		
		if(character != null) {
            // Only the three weapon-hand slots register the weapon. Any other slot index, or none,
            // leaves the Character unchanged.
            int? slotIndex = Item.SlotIndex;
			if(slotIndex != null) {
				if(slotIndex == (int)EquipmentComponent.Slot.FIRST_WEAPON_HAND)
					character.PrimaryWeapon = this;
				else if(slotIndex == (int)EquipmentComponent.Slot.SECOND_WEAPON_HAND)
					character.SecondaryWeapon = this;
				else if(slotIndex == (int)EquipmentComponent.Slot.THIRD_WEAPON_HAND)
					character.TerciaryWeapon = this;
			}
		}
	}
	
	protected virtual void ItemOnUnequip() {
		// Moves the weapon under the owner's root transform at its origin before hiding it.
		this.transform.parent = Item.Owner.transform;
		this.transform.localPosition = Vector3.zero;
		
		this.HideGraphicObject();
		
		// SlotIndex is read here to clear the matching Character field.
		int? slotIndex = Item.SlotIndex;
		if(slotIndex != null) {
			if(slotIndex == (int)EquipmentComponent.Slot.FIRST_WEAPON_HAND)
				Item.Owner.GetComponent<Character>().PrimaryWeapon = null;
			else if(slotIndex == (int)EquipmentComponent.Slot.SECOND_WEAPON_HAND)
				Item.Owner.GetComponent<Character>().SecondaryWeapon = null;
			else if(slotIndex == (int)EquipmentComponent.Slot.THIRD_WEAPON_HAND)
				Item.Owner.GetComponent<Character>().TerciaryWeapon = null;
		}
	}
	
	public void ShowGraphicObject() {
        if (graphicObjects[Item.WeaponData.GraphicObjectId] != null) {
            graphicObjects[Item.WeaponData.GraphicObjectId].gameObject.SetActive(true);
        }
	}

	public void HideGraphicObject() {
        if (graphicObjects[Item.WeaponData.GraphicObjectId] != null) {
            graphicObjects[Item.WeaponData.GraphicObjectId].gameObject.SetActive(false);
		}
	}

	public virtual bool CanHit(Transform target) {
		return false;
	}
	
	public AbstractCharacterController GetWielderController() {
		return this.wielderController;
	}
	
	public Character GetWielder() {
		return this.wielder;
	}
	
	/// <summary>
	/// A missing component logs an error and leaves the earlier value in place, so the two fields
	/// can end up coming from different characters.
	/// </summary>
	public void SetWielder(Character character) {
		CharacterComponent characterComponent = character.GetComponent<CharacterComponent>();
		if(characterComponent != null) {
			this.wielder = characterComponent;
		}
		else {
			Debug.LogError("[Weapon] Character given should be inherited as CharacterComponent.", this);
		}
		AbstractCharacterController characterController = character.GetComponent<AbstractCharacterController>();
		if(characterController != null) {
			this.wielderController = characterController;
		}
		else {
			Debug.LogError("[Weapon] Character given should have AbstractCharacterController component.", this);
		}
	}

    public void DealDurabilityDamage(int damage) {
        if (Item.AttritionData != null) {

            // OnWeakened fires when IsWeakened is still false and the durability rate after this
            // damage would be at or under BreakPoint.
            if(Item.OnWeakened != null &&
                !Item.AttritionData.IsWeakened &&
                Item.AttritionData.BreakPoint >=
                ((Item.AttritionData.CurrentDurability - damage)/Item.AttritionData.Durability)) {
                    Item.OnWeakened(Item);
                }

            bool wasBroken = Item.AttritionData.IsBroken;
            Item.AttritionData.CurrentDurability -= damage;
            // wasBroken keeps OnBroken from firing a second time for an item that was already
            // broken.
            if (Item.AttritionData.CurrentDurability <= 0 && !wasBroken) {
                Item.AttritionData.IsBroken = true;
                if (Item.OnBroken != null) {
                    Item.OnBroken(Item);
                }
            }

            float dRate = Item.AttritionData.CurrentDurability / Item.AttritionData.Durability;
            if (dRate <= Item.AttritionData.BreakPoint && !Item.AttritionData.IsBroken) {
                // With Durability 100, BreakPoint 0.25 and CurrentDurability 10, dRate is 0.1 and
                // breakChance is 1 - 0.1/0.25 = 0.6.
                float breakChance = 1 - (dRate / Item.AttritionData.BreakPoint);

                float random = Random.value;

                if (random <= breakChance) {
                    Item.AttritionData.CurrentDurability = 0;
                    Item.AttritionData.IsBroken = true;
                    if (Item.OnBroken != null) {
                        Item.OnBroken(Item);
                    }
                }
            }
        }
    }

    public bool IsBroken() {
        return Item.AttritionData != null && Item.AttritionData.IsBroken;
    }

}
