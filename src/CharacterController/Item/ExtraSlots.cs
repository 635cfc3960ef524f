/*
 * Raises and lowers the owner backpack's capacity while this item is equipped. Equipping sets
 * ExtraCapacity from ExtraSlotsData and packs again any items set aside earlier. Unequipping
 * gathers the items still sitting in the extra slots into ItemsExceedOfNaturalBackpack before the
 * capacity drops back to zero.
 */
using UnityEngine;

[RequireComponent(typeof(Item))]
public class ExtraSlots : MonoBehaviour {

	private Item item;

    void Awake() {
		item = GetComponent<Item>();
		item.OnEquip += ItemOnEquip;
		item.OnUnequip += ItemOnUnequip;
	}
	
	public void OnDestroy() {
		item.OnEquip -= ItemOnEquip;
		item.OnUnequip -= ItemOnUnequip;
	}

    void ItemOnEquip() {
        item.OwnerBackpack.OrganizeItems();
        item.OwnerBackpack.ExtraCapacity = item.ExtraSlotsData.ExtraSlots;
        if (item.OwnerBackpack.ItemsExceedOfNaturalBackpack.Count > 0) {
            item.OwnerBackpack.ItemsExceedOfNaturalBackpack.ForEach(element => element.OwnerBackpack.Pack(element));
            item.OwnerBackpack.ItemsExceedOfNaturalBackpack.Clear();
        }
    }

    void ItemOnUnequip() {
        item.OwnerBackpack.OrganizeItems();
        item.OwnerBackpack.ItemsExceedOfNaturalBackpack.Clear();
        // Total capacity is read before ExtraCapacity is zeroed, so the loop covers the extra
        // slots. With NaturalCapacity 10 and 4 extra, slots 10 to 13 are scanned.
        int totalCapacity = item.OwnerBackpack.GetTotalCapacity();
        for (int i = item.OwnerBackpack.NaturalCapacity; i < totalCapacity; i++) {
            if (item.OwnerBackpack.Slots[i] != null) {
                item.OwnerBackpack.ItemsExceedOfNaturalBackpack.Add(item.OwnerBackpack.Slots[i]);
            }
        }
        item.OwnerBackpack.ExtraCapacity = 0;
    }
}
