/*
 * Keeps a character's equipped items in a fixed array of slots, sized in Awake from the inspector
 * slot configuration. Each slot configuration lists the slot types it accepts and whether the slot
 * is fixed. Equipping picks a given slot or the first empty slot that fits, and unequipping calls
 * the item's own Unequip before clearing the slot. The sibling Backpack is searched together with
 * the slots for id lookups, item listings, drops and transfers between characters. A dropped item
 * is detached and replaced by a collectable spawned near the character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Backpack))]
public class EquipmentManager : MonoBehaviour
{
    [SerializeField, Tooltip("Setup of what type of items each slot can hold.")]
    private SlotConfigStruct[] slotsConfig;
    /// <summary>
    /// Runs parallel to slotsConfig: slots[i] is held under the rules of slotsConfig[i], and null
    /// means the slot is empty.
    /// </summary>
    private Item[] slots;

    private Backpack backpack;

    /// <summary>
    /// Every value of SubtypeEnum. GenerateItemsDesk uses it when no subtype filter is given.
    /// </summary>
    private static readonly List<ItemData.SubtypeEnum> allItemSubtypes;

    #region Properties

    public Item[] Slots { get => slots; set => slots = value; }
    public SlotConfigStruct[] SlotsConfig { get => slotsConfig; set => slotsConfig = value; }
    public Backpack Backpack { get => backpack; }

    #endregion

    static EquipmentManager()
    {
        allItemSubtypes = Enum.GetValues(typeof(ItemData.SubtypeEnum)).Cast<ItemData.SubtypeEnum>().ToList();
    }

    private void Awake()
    {
        slots = new Item[slotsConfig.Length];
        backpack = GetComponent<Backpack>();
    }

    public bool IsSlotFixed(int slotIndex)
    {
        return slotsConfig[slotIndex].IsFixed;
    }

    public bool IsSlotEmpty(int slotIndex)
    {
        return slots[slotIndex] == null;
    }

    /// <summary>
    /// Returns indices in ascending order, so the first entry is the lowest slot that fits. Equip
    /// relies on this when it picks a slot itself.
    /// </summary>
    public List<int> GetSlotsAbleToHoldItem(ItemData.SlotTypeEnum itemType, bool onlyEmptySlots = false)
    {
        List<int> possibleSlots = new List<int>();
        for (int i = 0; i < slots.Length; i++)
        {
            if (CanTheSlotHold(i, itemType))
            {
                if (onlyEmptySlots)
                {
                    if (slots[i] == null)
                        possibleSlots.Add(i);
                    continue;
                }
                possibleSlots.Add(i);
            }
        }
        return possibleSlots;
    }

    public bool CanTheSlotHold(int slotIndex, ItemData.SlotTypeEnum itemType)
    {
        // An index past the end returns false instead of throwing.
        if (slotIndex >= slots.Length)
            return false;
        return slotsConfig[slotIndex].HoldTypes.Contains(itemType);
    }

    /// <summary>
    /// Compares by reference and returns the first match, or null if the item is not equipped. A
    /// null argument returns the first empty slot.
    /// </summary>
    public int? GetItemIndex(Item item)
    {
        int? index = null;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == item)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// The backpack is searched before the equipment, so true also means the item is only packed. A
    /// null or empty id always returns false.
    /// </summary>
    public bool TryGetItemById(string itemId, out Item theItemFound)
    {
        bool itemIsEquiped = false;
        theItemFound = null;
        if (!string.IsNullOrEmpty(itemId))
        {
            theItemFound = Array.Find(backpack.Slots, item => item != null && item.ItemData.Id == itemId);
            theItemFound = theItemFound ?? Array.Find(slots, item => item != null && item.ItemData.Id == itemId);
        }

        if (theItemFound != null)
        {
            itemIsEquiped = true;
        }

        return itemIsEquiped;
    }

    /// <summary>
    /// Backpack matches come first in the result, followed by equipment matches. An empty id leaves
    /// the array null, and an id with no matches gives an empty array; both return false.
    /// </summary>
    public bool TryGetAllItemsById(string itemId, out Item[] theItemFound)
    {
        bool itemIsEquiped = false;
        theItemFound = null;

        if (!string.IsNullOrEmpty(itemId))
        {
            var first = Array.FindAll(backpack.Slots, item => item != null && item.ItemData.Id == itemId);
            var second = Array.FindAll(slots, item => item != null && item.ItemData.Id == itemId);

            theItemFound = new Item[first.Length + second.Length];
            Array.Copy(first, theItemFound, first.Length);
            Array.Copy(second, 0, theItemFound, first.Length, second.Length);
        }

        if (theItemFound != null && theItemFound.Length > 0)
        {
            itemIsEquiped = true;
        }

        return itemIsEquiped;
    }

    /// <summary>
    /// The items' Unequip is not called, so unequip effects and callbacks do not run. The slots are
    /// cleared at once, while Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    public void DestroyAllEquipedItems()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                Destroy(slots[i].gameObject);
                slots[i] = null;
            }
        }
    }

    /// <summary>
    /// A requested slot is used when it accepts the item's slot type, whether or not it is already
    /// occupied. Otherwise the lowest empty slot that fits is used. With no fitting slot, nothing
    /// changes and only a log is written.
    /// </summary>
    public void Equip(Item item, int? slotIndexInEquipment = null)
    {
        if (item != null)
        {
            bool canEquip;
            if (item.ItemData.Equippable)
            {
                if (slotIndexInEquipment.HasValue && CanTheSlotHold(slotIndexInEquipment.Value, item.ItemData.SlotType))
                {
                    canEquip = true;
                }
                else
                {
                    List<int> possibleSlots = GetSlotsAbleToHoldItem(item.ItemData.SlotType, true);
                    if (possibleSlots.Count > 0)
                    {
                        slotIndexInEquipment = possibleSlots[0];
                        canEquip = true;
                    }
                    else
                    {
                        canEquip = false;
                    }
                }
            }
            else
            {
                canEquip = false;
                NotifyManager.Instance.ShowCenterNotification("This item is not equippable!");
            }

            if (canEquip)
            {
                item.SlotIndex = slotIndexInEquipment;
                Slots[slotIndexInEquipment.Value] = item;
                Slots[slotIndexInEquipment.Value].Equip();
            }
            else
            {
                Debug.Log("[EquipComponent] You cant equip this item." + item.ItemData.Name);
            }
        }
        else
        {
            Debug.Log("[EquipComponent] Equip() You dont have this item in your backpack.");
        }
    }

    /// <summary>
    /// Returns null when the item is not in any slot.
    /// </summary>
    public Item Unequip(Item item)
    {
        Item result = null;
        int? index = GetItemIndex(item);
        if (index.HasValue)
        {
            return Unequip(index.Value);
        }
        return result;
    }

    public Item Unequip(int slotIndexInEquipment)
    {
        // The item's Unequip runs while it is still in its slot, and only then is the slot
        // cleared. An empty slot returns null.
        Item item = Slots[slotIndexInEquipment];
        if (item != null)
        {
            item.Unequip();
        }
        Slots[slotIndexInEquipment] = null;
        return item;
    }

    /// <summary>
    /// Handles only items flagged as in the backpack or in the equipment. A quest-packed item is
    /// left where it is.
    /// </summary>
    public void Drop(Item item)
    {
        if (item.IsInsideBackpack())
        {
            int? itemIndex = backpack.GetItemIndex(item);
            if (itemIndex.HasValue)
            {
                DropFromBackpack(itemIndex.Value);
            }
        }
        else if (item.IsInsideEquipment())
        {
            int? itemIndex = GetItemIndex(item);
            if (itemIndex.HasValue)
            {
                DropFromEquipment(itemIndex.Value);
            }
        }
    }

    public void DropFromBackpack(int slotIndex)
    {
        Item item = backpack.Unpack(slotIndex);
        if (item != null)
        {
            item.DetachFromOwner();
            // The item is detached first, then a collectable is spawned for it and placed at the
            // character's position plus a random offset from RandomizeInXzCircle(2f).
            DumbCollectableItemComponent hit = ItemsManager.Instance.SpawnDumbCollectableObject(item);
            Vector3 randomVector = RandomPositionsService.RandomizeInXzCircle(2f);
            hit.transform.position = gameObject.transform.position + randomVector;
        }
    }

    public void DropFromEquipment(int slotIndex)
    {
        Item item = Unequip(slotIndex);
        if (item != null)
        {
            item.DetachFromOwner();
            DumbCollectableItemComponent hit = ItemsManager.Instance.SpawnDumbCollectableObject(item);
            Vector3 randomVector = RandomPositionsService.RandomizeInXzCircle(2f);
            hit.transform.position = gameObject.transform.position + randomVector;
        }
    }

    /// <summary>
    /// This list has its size not fixed due to given OnlyNegotiables option, represents all items inside equipments and backpack.
    /// </summary>
    public List<Item> GenerateItemsDesk(List<ItemData.SubtypeEnum> subtypes = null, bool onlyNegotiables = false)
    {
        if (subtypes == null)
        {
            subtypes = allItemSubtypes;
        }

        List<Item> items = new List<Item>(slots.Length + backpack.Slots.Length);

        for (int i = 0; i < slots.Length; i++)
        {
            if (!IsSlotEmpty(i) && !IsSlotFixed(i))
            {
                if (subtypes.Contains(slots[i].ItemData.Subtype) && slots[i].ItemData.Subtype != ItemData.SubtypeEnum.Slot)
                {
                    if (onlyNegotiables && !slots[i].ItemData.Negotiable)
                        continue;
                    items.Add(slots[i]);
                }
            }
        }

        int nullCount = 0;

        for (int i = 0; i < backpack.Slots.Length; i++)
        {
            if (backpack.SlotIsEmpty(i))
            {
                nullCount++;
                continue;
            }

            if (subtypes.Contains(backpack.Slots[i].ItemData.Subtype))
            {
                if (onlyNegotiables && !backpack.Slots[i].ItemData.Negotiable)
                    continue;
                items.Add(backpack.Slots[i]);
            }
        }

        // The post-decrement runs the loop exactly nullCount times.
        while (nullCount-- > 0)
        {
            items.Add(null);
        }

        return items;
    }

    /// <summary>
    /// Nothing happens unless the destination backpack accepts the item. The item then leaves the
    /// source backpack, or the source equipment when it is not packed, is detached, and is packed
    /// into the destination backpack.
    /// </summary>
    public static void TransferItem(Item item, EquipmentManager fromEquipment, EquipmentManager toEquipment)
    {
        bool teste = toEquipment.Backpack.CanPack(item);
        if (teste)
        {
            if (item.IsInsideBackpack())
            {
                fromEquipment.Backpack.Unpack(item);
            }
            else
            {
                fromEquipment.Unequip(item);
            }

            item.DetachFromOwner();

            toEquipment.Backpack.Pack(item);
        }
    }

    #region Structs

    [Serializable]
    public struct SlotConfigStruct
    {
        [SerializeField] private bool isFixed;
        [SerializeField] private List<ItemData.SlotTypeEnum> holdTypes;

        public List<ItemData.SlotTypeEnum> HoldTypes { get => holdTypes; }
        public bool IsFixed { get => isFixed; set => isFixed = value; }
    }

    #endregion
}
