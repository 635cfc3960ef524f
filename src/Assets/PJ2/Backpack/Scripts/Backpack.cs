/*
 * Keeps an item inventory on a GameObject: a main slot array sized natural plus extra capacity,
 * and a separate ten-slot quest array. Awake builds both arrays and fetches the EquipmentManager,
 * so it must run before any other member is used. A stackable item merges into a matching stack,
 * looked for first through the EquipmentManager and then in the main slots. Any other item goes
 * into the requested slot if that slot is empty, or else into the first empty one. CanPack and
 * Pack make the same decision, and OnItemPacked fires with whichever item ends up holding the
 * quantity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Backpack : MonoBehaviour
{
    [SerializeField] private int naturalCapacity = 12;
    [SerializeField] private int extraCapacity;
    public const int QUEST_BAG_CAPACITY = 10;
    private Item[] slots;
    private Item[] questSlots;
    private List<Item> itemsExceedOfNaturalBackpack;
    /// <summary>
    /// Taken from the same GameObject in Awake, and checked before the main slots when looking for
    /// a stack to merge into.
    /// </summary>
    private EquipmentManager equipment;

    public Action<Item> OnItemPacked;

    public Action<Item> OnReceivedQuestItem;

    public int NaturalCapacity
    {
        get
        {
            return naturalCapacity;
        }
        set
        {
            naturalCapacity = value;
            // Keeps the slot array in step with the new total; before Awake the array is still
            // null, so only the field changes and Awake sizes the array later.
            RefreshArrayOfSlotsSize();
        }
    }

    public int ExtraCapacity
    {
        get
        {
            return extraCapacity;
        }
        set
        {
            extraCapacity = value;
            RefreshArrayOfSlotsSize();
        }
    }

    public Item[] Slots
    {
        get
        {
            return slots;
        }
    }

    public List<Item> ItemsExceedOfNaturalBackpack { get => itemsExceedOfNaturalBackpack; set => itemsExceedOfNaturalBackpack = value; }

    public Item[] QuestSlots { get => questSlots; set => questSlots = value; }

    void Awake()
    {
        slots = new Item[naturalCapacity + extraCapacity];
        questSlots = new Item[QUEST_BAG_CAPACITY];
        itemsExceedOfNaturalBackpack = new List<Item>();
        equipment = GetComponent<EquipmentManager>();
    }

    public void OrganizeItems()
    {
        // Shifts occupied slots to the front in their original order, with j as the last filled
        // target index. Example: [A, null, B] leaves A in place, then moves B from 2 to 1, giving
        // [A, B, null].
        int j = -1;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                j++;
                if (j != i)
                {
                    slots[j] = slots[i];
                    slots[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Array.Resize keeps existing entries up to the new length; shrinking drops any items in the
    /// cut-off trailing slots, and growing adds empty slots.
    /// </summary>
    void RefreshArrayOfSlotsSize()
    {
        if (slots != null && slots.Length != naturalCapacity + extraCapacity)
        {
            Array.Resize<Item>(ref slots, naturalCapacity + extraCapacity);
        }
    }

    /// <summary>
    /// Returns the lowest empty index, or null when every slot is filled.
    /// </summary>
    public int? TryGetEmptySlotIndex()
    {
        int? slotIndex = null;
        for (int i = 0; i < slots.Length; i++)
        {
            if (SlotIsEmpty(i))
            {
                slotIndex = i;
                break;
            }
        }
        return slotIndex;
    }

    /// <summary>
    /// The index must lie inside the array or the lookup throws.
    /// </summary>
    public bool SlotIsEmpty(int slotIndexInBackpack)
    {
        return slots[slotIndexInBackpack] == null;
    }

    /// <summary>
    /// Compares with == and returns the first matching index, or null when the item is not in the
    /// main slots.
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

    public bool CanPack(Item item, int? slotIndexInBackpack = null)
    {
        return CanPack(item.ItemData.Id, item.ItemData.Stackable, item.ItemData.Quantity, slotIndexInBackpack);
    }

    /// <summary>
    /// Returns true when a stackable item has an existing stack in equipment or slots, whatever the
    /// free space. Otherwise it returns true only when the requested slot is empty or, failing
    /// that, some slot is empty. A requested index outside the array throws instead of falling
    /// back.
    /// </summary>
    public bool CanPack(string itemId, bool itemStackable, int itemQuantity, int? slotIndexInBackpack = null)
    {
        bool packingOnStack, packingOnEmptySlot;
        packingOnStack = packingOnEmptySlot = false;

        if (itemStackable)
        {
            Item itemToAddInStack;
            equipment.TryGetItemById(itemId, out itemToAddInStack);

            itemToAddInStack = itemToAddInStack ?? Array.Find(slots, (Item element) => element != null && element.ItemData.Id == itemId);

            if (itemToAddInStack != null)
            {
                packingOnStack = true;
            }
            else
            {
                packingOnEmptySlot = true;
            }
        }
        else
        {
            packingOnEmptySlot = true;
        }

        bool itemWillBePacked = false;
        if (packingOnEmptySlot)
        {
            if (slotIndexInBackpack != null && SlotIsEmpty((int)slotIndexInBackpack))
            {
                itemWillBePacked = true;
            }
            else
            {
                slotIndexInBackpack = TryGetEmptySlotIndex();

                if (slotIndexInBackpack != null)
                {
                    itemWillBePacked = true;
                }
            }
        }

        return packingOnStack || itemWillBePacked;
    }

    /// <summary>
    /// Does nothing when CanPack refuses, so the item simply stays unpacked.
    /// </summary>
    public void Pack(Item item, int? slotIndexInBackpack = null)
    {
        if (CanPack(item, slotIndexInBackpack))
        {
            bool packOnEmptySlot;
            if (item.ItemData.Stackable)
            {
                Item itemToAddInStack;
                equipment.TryGetItemById(item.ItemData.Id, out itemToAddInStack);

                itemToAddInStack = itemToAddInStack ?? Array.Find(slots, (Item element) => element != null && element.ItemData.Id == item.ItemData.Id);

                if (itemToAddInStack != null)
                {
                    // Merges into the stack, e.g. a stack of 3 receiving 2 becomes 5. The incoming
                    // item's GameObject is then destroyed, so only the stack item remains.
                    itemToAddInStack.ItemData.Quantity += item.ItemData.Quantity;
                    item.Pack(gameObject);
                    Destroy(item.gameObject);

                    packOnEmptySlot = false;

                    if (OnItemPacked != null)
                        OnItemPacked(itemToAddInStack);
                }
                else
                {
                    packOnEmptySlot = true;
                }
            }
            else
            {
                packOnEmptySlot = true;
            }

            if (packOnEmptySlot)
            {
                // Repeats CanPack's fallback so the item lands in the requested slot only if it is
                // empty; CanPack having passed means a free index exists here.
                if (slotIndexInBackpack == null || !SlotIsEmpty((int)slotIndexInBackpack))
                {
                    slotIndexInBackpack = TryGetEmptySlotIndex();
                }

                item.SlotIndex = slotIndexInBackpack;
                Slots[(int)slotIndexInBackpack] = item;
                Slots[(int)slotIndexInBackpack].Pack(this.gameObject);


                if (OnItemPacked != null)
                    OnItemPacked(item);
            }
        }
    }

    /// <summary>
    /// Returns null when the item is not found in the main slots.
    /// </summary>
    public Item Unpack(Item item)
    {
        Item unpackedItem = null;
        int? itemIndex = GetItemIndex(item);
        if (itemIndex != null)
        {
            unpackedItem = Unpack((int)itemIndex);
        }
        return unpackedItem;
    }

    /// <summary>
    /// Clears the slot and returns what it held, which may be null; the item is not destroyed and
    /// its SlotIndex is not changed.
    /// </summary>
    public Item Unpack(int slotIndexInBackpack)
    {
        Item unpackedItem = Slots[slotIndexInBackpack];
        Slots[slotIndexInBackpack] = null;
        return unpackedItem;
    }

    /// <summary>
    /// Only the main slots are emptied; quest slots are left as they are.
    /// </summary>
    public void DestroyAllPackedItems()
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
    /// Counts occupied slots, not stack quantities; this count plus GetQuantityOfEmptySlots always
    /// equals the slot array length.
    /// </summary>
    public int GetQuantityOfItemsPacked()
    {
        int quantityOfItemsPacked = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                quantityOfItemsPacked++;
            }
        }
        return quantityOfItemsPacked;
    }

    public int GetQuantityOfEmptySlots()
    {
        int quantityOfEmptySlots = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                quantityOfEmptySlots++;
            }
        }
        return quantityOfEmptySlots;
    }

    public int GetTotalCapacity()
    {
        return naturalCapacity + extraCapacity;
    }

    /// <summary>
    /// The event fires before packing, so listeners see the item before its SlotIndex is set to a
    /// quest slot.
    /// </summary>
    public void ReceiveQuestItem(Item item)
    {
        if (OnReceivedQuestItem != null)
            OnReceivedQuestItem(item);

        PackQuestItem(item);
    }

    /// <summary>
    /// Puts the item in the first free quest slot; if all ten are taken, the item is not stored.
    /// </summary>
    public void PackQuestItem(Item item)
    {
        for (int i = 0; i < QuestSlots.Length; i++)
        {
            if (QuestSlots[i] == null)
            {
                item.SlotIndex = i;
                QuestSlots[i] = item;
                QuestSlots[i].QuestPack(this.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Returns null when the item is not in the quest slots.
    /// </summary>
    public Item UnpackQuestItem(Item item)
    {
        Item unpackedItem = null;
        int? itemIndex = GetQuestItemIndex(item);
        if (itemIndex != null)
        {
            unpackedItem = UnpackQuestItem((int)itemIndex);
        }
        return unpackedItem;
    }

    public Item UnpackQuestItem(int slotIndexInQuestBackpack)
    {
        Item unpackedItem = QuestSlots[slotIndexInQuestBackpack];
        QuestSlots[slotIndexInQuestBackpack] = null;
        return unpackedItem;
    }

    public Item GetQuestItemById(string id)
    {
        Item questItem = null;

        for (int i = 0; i < QuestSlots.Length; i++)
        {
            if (QuestSlots[i] != null && QuestSlots[i].ItemData.Id == id)
            {
                questItem = QuestSlots[i];
                break;
            }
        }

        return questItem;
    }

    private int? GetQuestItemIndex(Item item)
    {
        int? index = null;
        for (int i = 0; i < QuestSlots.Length; i++)
        {
            if (QuestSlots[i] == item)
            {
                index = i;
                break;
            }
        }
        return index;
    }
}
