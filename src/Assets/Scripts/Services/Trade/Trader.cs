/*
 * Trader component that caches its required sibling character, backpack and equipment components
 * on Awake. It keeps a list of tradeable items that the equipment rebuilds by subtype on request,
 * and checks money against a price. The buy, sell and repair tag values default to 1 and can be
 * changed in the inspector or through their properties.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CharacterComponent)), RequireComponent(typeof(Backpack)), RequireComponent(typeof(EquipmentManager))]
public class Trader : MonoBehaviour
{
    [SerializeField] private float buyTag = 1f;
    [SerializeField] private float sellTag = 1f;
    [SerializeField] private float repairTag = 1f;

    private CharacterComponent characterComponent;
    private Backpack backpack;
    private EquipmentManager equipment;
    /// <summary>
    /// Starts as an empty list, so NegotiableDesk is non-null before the first refresh.
    /// </summary>
    private List<Item> negotiableDesk = new List<Item>();

    public CharacterComponent CharacterComponent { get => characterComponent; }
    public Backpack Backpack { get => backpack; }
    public EquipmentManager Equipment { get => equipment; }
    public List<Item> NegotiableDesk { get => negotiableDesk; }
    public float BuyTag { get => buyTag; set => buyTag = value; }
    public float SellTag { get => sellTag; set => sellTag = value; }
    public float RepairTag { get => repairTag; set => repairTag = value; }

    private void Awake()
    {
        // RequireComponent keeps these three components on the object, but the fields stay null
        // until Awake runs.
        characterComponent = GetComponent<CharacterComponent>();
        backpack = GetComponent<Backpack>();
        equipment = GetComponent<EquipmentManager>();
    }

    public void RefreshNegotiableDesk(List<ItemData.SubtypeEnum> subtypes)
    {
        // Replaces the list rather than filling it, so callers holding the list from an earlier
        // NegotiableDesk read keep the old contents.
        negotiableDesk = equipment.GenerateItemsDesk(subtypes, true);
    }

    public bool CanAfford(int price)
    {
        // Equal amounts pass, so 100 from GetMon against a price of 100 returns true.
        return characterComponent.GetMon() >= price;
    }
}
