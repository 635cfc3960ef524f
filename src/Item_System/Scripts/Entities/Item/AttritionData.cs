/*
 * Tracks an item's wear as a maximum durability, a current durability and a fraction threshold
 * that marks the item as weakened. Assigning the current durability recomputes both status flags.
 * Base values come from matrix setup, a saved fraction is restored by instance setup, and
 * persistence writes that fraction back out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

[AddComponentMenu("ItemsSystem/Data/AttritionData")]
public class AttritionData : AbstractItemData
{
    [SerializeField] private float breakPoint;
    [SerializeField] private float durability;
    [SerializeField] private float currentDurability;
    [SerializeField] private bool isBroken;
    [SerializeField] private bool isWeakened;

    public float BreakPoint { get => breakPoint; set => breakPoint = value; }
    public float Durability { get => durability; set => durability = value; }
    public float CurrentDurability
    {
        get
        {
            return currentDurability;
        }

        set
        {
            currentDurability = value;
            // Uses the ratio before clamping. For example, with durability 100 and breakPoint
            // 0.25, a current value of 20 gives 0.2, so the item is weakened.
            if (currentDurability / durability <= breakPoint)
            {
                IsWeakened = true;
            }
            else
            {
                IsWeakened = false;
            }
            if (currentDurability <= 0)
            {
                currentDurability = 0;
                IsBroken = true;
            }
            else
            {
                IsBroken = false;
            }
        }
    }
    public bool IsBroken { get => isBroken; set => isBroken = value; }
    public bool IsWeakened { get => isWeakened; set => isWeakened = value; }

    public override void SetupMatrixData(Dictionary<string, string> data)
    {
        // BreakPoint and Durability are loaded first because the CurrentDurability setter divides
        // by them. The IsBroken line then replaces the flag that setter computed.
        BreakPoint = DictionaryUtils.SafeCastSelectValue<float, string>(data, "BreakPoint");
        Durability = DictionaryUtils.SafeCastSelectValue<float, string>(data, "Durability");
        CurrentDurability = DictionaryUtils.SafeCastSelectValue<float, string>(data, "CurrentDurability");
        IsBroken = DictionaryUtils.SafeCastSelectValue<bool, string>(data, "IsBroken");
    }

    public override void SetupInstanceData(Dictionary<string, string> data)
    {
        if (data.ContainsKey("PercentOfDurability"))
        {
            // Scales the stored fraction by Durability, so 0.5 × 100 gives 50. If the key is
            // absent, the current value is kept.
            CurrentDurability = DictionaryUtils.SafeCastSelectValue<float, string>(data, "PercentOfDurability") * Durability;
        }
    }

    public override void GeneratePersistenceData(Dictionary<string, string> data)
    {
        // Dictionary.Add throws if the key already exists. Invariant culture keeps the decimal
        // point stable across locales.
        data.Add("PercentOfDurability", (CurrentDurability / Durability).ToString(CultureInfo.InvariantCulture));
    }
}
