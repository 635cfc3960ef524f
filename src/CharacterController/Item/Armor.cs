/*
 * Ties a piece of armor to its Item's equip cycle and tracks its wear. Awake subscribes to the
 * Item's equip and unequip events. Equipping registers this armor on the owner's
 * CharacterComponent and starts the item's effect coroutine. Unequipping clears the registration
 * and starts the undo coroutine, and both coroutines are skipped while the armor is broken.
 * DealDurabilityDamage lowers the Item's AttritionData and may raise the Item's weakened and
 * broken callbacks.
 */
using UnityEngine;

[RequireComponent(typeof(Item))]
public class Armor : MonoBehaviour {

	private Item item;

	public Armor() {

	}

	public void Awake() {
		item = GetComponent<Item>();
		item.OnEquip += ItemOnEquip;
		item.OnUnequip += ItemOnUnequip;

	}
	
	/// <summary>
	/// Removes the handlers added in Awake so the Item no longer calls into a destroyed Armor.
	/// </summary>
	public void OnDestroy() {
		item.OnEquip -= ItemOnEquip;
		item.OnUnequip -= ItemOnUnequip;
	}

	void ItemOnEquip() {
		item.Owner.GetComponent<CharacterComponent>().SetArmor(this);
        if(!IsBroken()) {
	        DoEffect();
        }
	}

	void ItemOnUnequip() {
		item.Owner.GetComponent<CharacterComponent>().SetArmor(null);
        if(!IsBroken()) {
	        UndoEffect();
        }
	}

	private void DoEffect() {
		if(item.EffectData != null) {
			// EffectId picks a coroutine factory from ItemEffects.EffectsDoFunc. It runs on this
			// component, so Unity stops it if this object is destroyed or deactivated.
			StartCoroutine( ItemEffects.EffectsDoFunc[item.EffectData.EffectId](
				item.EffectData.Arg0, item.EffectData.Arg1, item.EffectData.Arg2,
				item.Owner)
			);
		}
	}

	private void UndoEffect() {
		if(item.EffectData != null) {
			StartCoroutine( ItemEffects.EffectsUndoFunc[item.EffectData.EffectId](
				item.EffectData.Arg0, item.EffectData.Arg1, item.EffectData.Arg2,
				item.Owner)
			);
		}
	}

    public void DealDurabilityDamage(float damage) {
            if(item.AttritionData != null) {

                if(item.OnWeakened != null &&
                    !item.AttritionData.IsWeakened &&
                    item.AttritionData.BreakPoint >=
                    ((item.AttritionData.CurrentDurability - damage)/item.AttritionData.Durability)) {
                        item.OnWeakened(item);
                    }

                // wasBroken keeps OnBroken from firing a second time for armor that was already
                // broken before this hit.
                bool wasBroken = item.AttritionData.IsBroken;
                item.AttritionData.CurrentDurability -= damage;
                if(!wasBroken && item.AttritionData.CurrentDurability <= 0) {
                    item.AttritionData.IsBroken = true;
                    if(item.OnBroken != null) {
                        item.OnBroken(item);
                    }
                }

                float dRate = item.AttritionData.CurrentDurability/item.AttritionData.Durability;
                if(!item.AttritionData.IsBroken && dRate <= item.AttritionData.BreakPoint) {
                    // The chance grows as durability falls below the break point. With BreakPoint
                    // 0.5 and dRate 0.2 it is 1 - 0.2/0.5 = 0.6, and at exactly the break point it
                    // is 0.
                    float breakChance = 1-(dRate/item.AttritionData.BreakPoint);

                    float random = Random.value;

                    if(random <= breakChance) {
                        item.AttritionData.CurrentDurability = 0;
                        item.AttritionData.IsBroken = true;
                        if(item.OnBroken != null) {
                            item.OnBroken(item);
                        }
                    }
                }
            }
        }
        
        public bool IsBroken() {
            return item.AttritionData != null && item.AttritionData.IsBroken;
        }

}
