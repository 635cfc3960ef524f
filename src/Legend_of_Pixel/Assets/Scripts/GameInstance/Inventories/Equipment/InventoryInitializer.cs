/*
 * Fills a character's backpack and equipment from lists of item ids. For non-player characters,
 * Start adds the items of the highest matching level entry and calls Setup. Setup can also be
 * given persistence dictionaries, whose Id entries are appended to the lists. Setup destroys
 * whatever the character holds, tops up an NPC's backpack with random preset items, and then
 * instantiates equipment ids into the matching equipment slots and backpack ids into the matching
 * backpack slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Backpack))]
[RequireComponent(typeof(EquipmentManager))]
[RequireComponent(typeof(CharacterComponent))]
public class InventoryInitializer : MonoBehaviour
{
    [SerializeField, Header("Setup, add items based on character level")]
    private ItemsSetupByLevelStruct[] setupAddItemsByLevel;

    [SerializeField, Header("Random, Preset: Add random items")]
    private CharacterPresetIdEnum backPackPresetId;

    [SerializeField, Header("Manually configurated items(will keep for NPCs)")]
    private List<string> backpackItems;
    [SerializeField] private List<string> equipmentItems;

    private Backpack backpack;
    private EquipmentManager equipment;
    private CharacterComponent characterComponent;


    #region Properties

    public CharacterPresetIdEnum BackPackPresetId { get => backPackPresetId; set => backPackPresetId = value; }

    #endregion

    private void Awake()
    {
        backpack = GetComponent<Backpack>();
        equipment = GetComponent<EquipmentManager>();
        characterComponent = GetComponent<CharacterComponent>();
    }

    private void Start()
    {
        if (!characterComponent.IsPlayer)
        {
            // Setup based on character level:
            for (int i = setupAddItemsByLevel.Length - 1; i >= 0; i--)
            {
                if (characterComponent.GetLevel() >= setupAddItemsByLevel[i].fromCharacterLevel)
                {
                    backpackItems.AddRange(setupAddItemsByLevel[i].backpackItems);
                    equipmentItems.AddRange(setupAddItemsByLevel[i].equipmentItems);
                    break;
                }
            }
            Setup();
        }
    }

    /// <summary>
    /// Called before Setup with persistence data, so the appended Ids start at index 0 and match
    /// the positions of the persistence dictionaries.
    /// </summary>
    public void ClearListOfItems()
    {
        backpackItems.Clear();
        equipmentItems.Clear();
    }

    public void Setup(List<Dictionary<string, string>> backpackPersistenceData = null, List<Dictionary<string, string>> equipmentPersistenceData = null)
    {
        if (backpackPersistenceData != null)
        {
            // A null dictionary adds a null id, which keeps the position for an empty slot and is
            // skipped during instantiation.
            backpackPersistenceData.ForEach(
                (Dictionary<string, string> dictionary) => { backpackItems.Add(dictionary == null ? null : dictionary["Id"]); });
        }

        if (equipmentPersistenceData != null)
        {
            equipmentPersistenceData.ForEach(
                (Dictionary<string, string> dictionary) => { equipmentItems.Add(dictionary == null ? null : dictionary["Id"]); });
        }

        backpack.DestroyAllPackedItems();
        equipment.DestroyAllEquipedItems();

        // Random items generation for equipment and backpack is only allowed for NPCs.
        if (!characterComponent.IsPlayer)
        {
            if (BackPackPresetId != CharacterPresetIdEnum.None)
            {
                // Generated ids are appended only until the backpack list reaches total capacity.
                // With a capacity of 10, 7 ids already listed and 5 generated, only the first 3
                // are added.
                List<string> generatedItems = ItemsManager.Instance.RandomGenerateItemsList(BackPackPresetId);
                for (int i = 0; i < generatedItems.Count; i++)
                {
                    if (backpackItems.Count >= backpack.GetTotalCapacity())
                    {
                        break;
                    }
                    backpackItems.Add(generatedItems[i]);
                }
            }
        }

        // Instantiate Equiped Items:
        for (int i = 0; i < equipmentItems.Count; i++)
        {
            if (!string.IsNullOrEmpty(equipmentItems[i]))
            {
                Item item = ItemsManager.Instance.InstantiateItem(equipmentItems[i], equipmentPersistenceData == null ? null : equipmentPersistenceData[i]);
                if (item != null)
                {
                    // The item is routed through the backpack before equipping, because Equip
                    // alone does not assign the owner fields.
                    backpack.Pack(item);
                    backpack.Unpack(item);
                    equipment.Equip(item, i);
                }
            }
        }

        // Instantiate Backpacked Items:
        for (int i = 0; i < backpackItems.Count; i++)
        {
            if (!string.IsNullOrEmpty(backpackItems[i]))
            {
                Item item = ItemsManager.Instance.InstantiateItem(backpackItems[i], backpackPersistenceData == null ? null: backpackPersistenceData[i]);
                if (item != null)
                {
                    // The item is packed into backpack slot i, which matches its position in the
                    // id list and in backpackPersistenceData.
                    backpack.Pack(item, i);
                }
            }
        }
    }

    /// <summary>
    /// One level-based setup entry. It applies to characters whose level is at least
    /// fromCharacterLevel, which the inspector limits to 0–30.
    /// </summary>
    [Serializable]
    private struct ItemsSetupByLevelStruct
    {
        [Range(0, 30)] public int fromCharacterLevel;
        public List<string> backpackItems;
        public List<string> equipmentItems;
    }
}
