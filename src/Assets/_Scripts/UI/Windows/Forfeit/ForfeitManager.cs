/*
 * Works out what the player would lose by forfeiting: experience, mon and items gained since the
 * last save. It compares the saved persistence state with a freshly generated current one. It also
 * drives the confirmation popup. ShowForfeitWindow opens the popup, subscribes to its response and
 * pauses time, and CloseForfeitWindow undoes all three, so the calls are meant to be paired. Popup
 * answers are relayed as a bool through OnForfeitPopUpResponse.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ForfeitManager : MonoBehaviour
{
    /// <summary>
    /// Raised with the popup's bool answer while the window is shown.
    /// </summary>
    public Action<bool> OnForfeitPopUpResponse;

    #region Structs

    public struct ForfeitDataStruct
    {
        /// <summary>
        /// Set only when there is no xp or mon gain (xp floored) and no items are left in the list
        /// or the dictionary.
        /// </summary>
        public bool isEmpty;
        public float xp;
        public int mon;
        public Dictionary<string, int> itemsDictionary;
        /// <summary>
        /// Holds Item objects looked up from the player's equipment, while itemsDictionary holds
        /// the net quantity gained per item id.
        /// </summary>
        public List<Item> items;
    }

    #endregion

    #region Vars

    private static ForfeitManager instance;

    public static ForfeitManager Instance { get { return instance; } }

    #endregion

    #region Methods

    /// <summary>
    /// A second instance does not replace the first, and nothing is logged.
    /// </summary>
    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public ForfeitDataStruct GenerateForfeitData()
    {
        ForfeitDataStruct forfeitData = new ForfeitDataStruct();
        using (PersistenceStateData savedState = PersistenceManager.Instance.LoadAndCreatePersistenceData())
        using (PersistenceStateData currentState = PersistenceManager.Instance.SubscribersGenerateStateData())
        {
            // XP
            float forfeitXP = currentState.TotalExperience - savedState.TotalExperience;
            // Only gains count; if the total has dropped since the save, xp stays zero.
            if (forfeitXP > 0)
            {
                forfeitData.xp = forfeitXP;
            }

            // Mon
            int forfeitMon = currentState.Mon - savedState.Mon;
            if (forfeitMon > 0)
            {
                forfeitData.mon = forfeitMon;
            }

            // Items
            List<Dictionary<string, string>> currentStateItems = new List<Dictionary<string, string>>(currentState.BackpackPersistenceData.Count + currentState.EquipmentPersistenceData.Count);
            // Backpack and equipment are merged, so an item moved between them since the save nets
            // out as unchanged.
            currentStateItems.AddRange(currentState.BackpackPersistenceData);
            currentStateItems.AddRange(currentState.EquipmentPersistenceData);
            List<Dictionary<string, string>> savedStateItems = new List<Dictionary<string, string>>(savedState.BackpackPersistenceData.Count + savedState.EquipmentPersistenceData.Count);
            savedStateItems.AddRange(savedState.BackpackPersistenceData);
            savedStateItems.AddRange(savedState.EquipmentPersistenceData);

            forfeitData.itemsDictionary = new Dictionary<string, int>();
            forfeitData.items = new List<Item>();
            // The first pass sums current quantities per id. The first occurrence of an id always
            // adds its Item, and repeat occurrences add it again only for items that are neither
            // stackable nor quantity-based, giving one list entry per copy.
            currentStateItems.ForEach((Dictionary<string, string> item) =>
            {
                if (item != null)
                {
                    string itemId = DictionaryUtils.SafeCastSelectValue<string, string>(item, "Id");
                    if (forfeitData.itemsDictionary.ContainsKey(itemId))
                    {
                        forfeitData.itemsDictionary[itemId] += DictionaryUtils.SafeCastSelectValue<int, string>(item, "Quantity");
                        Item itemtemp;
                        PlayerController.Instance.getPlayerComponent().Equipment.TryGetItemById(DictionaryUtils.SafeCastSelectValue<string, string>(item, "Id"), out itemtemp);
                        if (itemtemp != null && !itemtemp.ItemData.Stackable && !itemtemp.ItemData.UseQuantity)
                        {
                            forfeitData.items.Add(itemtemp);
                        }
                    }
                    else
                    {
                        forfeitData.itemsDictionary[itemId] = DictionaryUtils.SafeCastSelectValue<int, string>(item, "Quantity");
                        Item itemtemp;
                        PlayerController.Instance.getPlayerComponent().Equipment.TryGetItemById(DictionaryUtils.SafeCastSelectValue<string, string>(item, "Id"), out itemtemp);
                        if (itemtemp != null)
                        {
                            forfeitData.items.Add(itemtemp);
                        }
                    }
                }
            });

            // The second pass subtracts saved quantities. Ids that exist only in the saved state
            // are skipped, since items lost are not forfeited. With 5 potions now and 3 saved, the
            // count becomes 2. With 5 saved, it drops below 1 and the id is removed.
            savedStateItems.ForEach((Dictionary<string, string> item) =>
            {
                if (item != null)
                {
                    string itemId = DictionaryUtils.SafeCastSelectValue<string, string>(item, "Id");
                    if (forfeitData.itemsDictionary.ContainsKey(itemId))
                    {
                        forfeitData.itemsDictionary[itemId] -= DictionaryUtils.SafeCastSelectValue<int, string>(item, "Quantity");
                        if (forfeitData.itemsDictionary[itemId] < 1)
                        {
                            forfeitData.itemsDictionary.Remove(itemId);
                        }
                        Item itemtemp;
                        PlayerController.Instance.getPlayerComponent().Equipment.TryGetItemById(itemId, out itemtemp);
                        // A stackable or quantity item leaves the list only when its net count is
                        // gone. A unique item loses one list entry per saved copy: two swords now
                        // and one saved leave a count of 1 and one sword entry.
                        if (itemtemp != null && !forfeitData.itemsDictionary.ContainsKey(itemId) && (itemtemp.ItemData.Stackable || itemtemp.ItemData.UseQuantity))
                        {
                            forfeitData.items.Remove(itemtemp);
                        }
                        else if (itemtemp != null && !itemtemp.ItemData.Stackable && !itemtemp.ItemData.UseQuantity)
                        {
                            forfeitData.items.Remove(itemtemp);
                        }
                    }
                }
            });

            // Flooring means a fractional xp gain below 1 still counts as empty.
            if (forfeitData.mon == 0 && Mathf.FloorToInt(forfeitData.xp) == 0 && forfeitData.items.Count == 0 && forfeitData.itemsDictionary.Count == 0)
            {
                forfeitData.isEmpty = true;
            }
        }
        return forfeitData;
    }

    public void ShowForfeitWindow(ForfeitDataStruct forfeitData)
    {
        NotifyManager.Instance.ShowForfeitPopUp(forfeitData);
        // Each call adds the handler again, so a Show without a matching Close would relay each
        // answer more than once.
        NotifyManager.Instance.OnForfeitPopUpResponse += OnForfeitPopUpResponseRecive;
        TimeScaleManager.Instance.Pause(true);
    }

    public void CloseForfeitWindow()
    {
        NotifyManager.Instance.CloseForfeitPopUp();
        NotifyManager.Instance.OnForfeitPopUpResponse -= OnForfeitPopUpResponseRecive;
        TimeScaleManager.Instance.Pause(false);
    }

    private void OnForfeitPopUpResponseRecive(bool confirmed)
    {
        // The null check avoids an exception when nobody is listening.
        if (OnForfeitPopUpResponse != null)
        {
            OnForfeitPopUpResponse(confirmed);
        }
    }

    #endregion
}
