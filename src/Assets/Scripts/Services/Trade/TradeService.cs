/*
 * Static helpers for buying, selling and repairing items between two Traders. Prices come from the
 * item's base price times trader tags, scaled by durability. DoTransaction checks negotiability,
 * then buyer space, then funds, and only after all three pass does it move the item and money.
 * DoRepair charges for lost durability and restores it. Every failure logs and shows a centre
 * notification, and a successful sale raises OnTransactionHappened.
 */
using UnityEngine;

public static class TradeService 
{
    public delegate void OnTransactionHappenedDelegate(Item item, int quantity, Trader seller, Trader buyer, int moneySpent);
    
    /// <summary>
    /// Raised only after a successful transaction, with the moved item, the quantity and the total
    /// price.
    /// </summary>
    public static OnTransactionHappenedDelegate OnTransactionHappened;

    // -------------------------------------------------
    //    Buying / Selling methods
    // -------------------------------------------------
    #region BUYING/SELLING METHODS

    public static int CalculateTransactionPrice (Item item, int quantity, Trader seller, Trader buyer)
    {
        // Uses the seller's SellTag and the buyer's BuyTag.
        return CalculateTransactionPrice(item, quantity, seller.SellTag, buyer.BuyTag);
    }

    public static int CalculateTransactionPrice (Item item, int quantity, float sellTag, float buyTag)
    {
        float currentDurabilityFactor = 1.0f;

        // Items without attrition data are priced as fully durable.
        if (item.AttritionData != null)
        {
            currentDurabilityFactor = (item.AttritionData.CurrentDurability / item.AttritionData.Durability);
        }

        // The floor applies to the unit price before multiplying by quantity. Example: Price 100,
        // tags 1.2 and 1.0, durability 50 of 100 give floor(60) = 60 per unit, so 3 units cost
        // 180.
        return Mathf.FloorToInt( item.ItemData.Price * sellTag * buyTag * currentDurabilityFactor) * quantity;
    }

    public static void DoTransaction (Item item, int quantity, Trader seller, Trader buyer)
    {
        // The price is computed only after the negotiability and space checks pass.
        if (item.ItemData.Negotiable)
        {
            if (buyer.Backpack.CanPack(item.ItemData.Id, item.ItemData.Stackable, quantity))
            {
                int price = CalculateTransactionPrice(item, quantity, seller, buyer);

                if (buyer.CanAfford(price))
                {
                    // Apply mitosis
                    if (ItemsManager.CanApplyMitosis(item, quantity))
                    {
                        item = ItemsManager.ApplyMitosis(item, quantity);
                    }

                    // The item is taken from wherever the seller holds it, the backpack or the
                    // equipment.
                    if (item.IsInsideBackpack())
                    {
                        seller.Backpack.Unpack(item);
                    }
                    else
                    {
                        seller.Equipment.Unequip(item);
                    }

                    // The item is detached from its old owner before being packed for the buyer.
                    item.DetachFromOwner ();

                    // Pack it and substract the money from the buyer and add the money to the seller
                    buyer.Backpack.Pack(item);
                    buyer.CharacterComponent.SubtractMon(price);
                    seller.CharacterComponent.AddMon(price);

                    // This currently assumes the player is either a buyer or a seller
                    if (buyer.CharacterComponent.IsPlayer)
                    {
                        NotifyManager.Instance.ShowCenterNotification("Purchase confirmed");
                    }
                    if (seller.CharacterComponent.IsPlayer)
                    {
                        NotifyManager.Instance.ShowCenterNotification("Merchandise sold");
                    }

                    // The event is raised only when subscribers exist, and only on the success
                    // path.
                    if (OnTransactionHappened != null)
                    {
                        OnTransactionHappened(item, quantity, seller, buyer, price);
                    }
                }
                else
                {
                    Debug.Log("[TradeService] (FAILED) Buyer cannot afford the price.");
                    if (buyer.CharacterComponent.IsPlayer)
                    {
                        NotifyManager.Instance.ShowCenterNotification("You don't have enough coins");
                    }
                    else
                    {
                        NotifyManager.Instance.ShowCenterNotification(buyer.CharacterComponent.GetName() + " don't have enough coins");
                    }
                }
            }
            else
            {
                Debug.Log("[TradeService] (FAILED) Item cannot be packed by the buyer.");
                if (buyer.CharacterComponent.IsPlayer)
                {
                    NotifyManager.Instance.ShowCenterNotification("You can't carry it, your inventory is full!");
                }
                else
                {
                    NotifyManager.Instance.ShowCenterNotification("The shopkeeper can't carry it, their inventory is full!");
                }
            }
        }
        else
        {
            Debug.Log("[TradeService] (FAILED) Item is not negotiable.");
            NotifyManager.Instance.ShowCenterNotification("Item is not negotiable.");
        }
    }

    #endregion

    // -------------------------------------------------
    //    Reparing methods
    // -------------------------------------------------
    #region REPARING METHODS

    public static int CalculateRepairPrice (Item item, Trader owner, Trader repairer)
    {
        // Requires AttritionData; DoRepair checks it before calling. Example: Price 100,
        // RepairTags 1 and 1.5, durability 25 of 100 give a factor of 0.75 and 112.5, which the
        // int cast truncates to 112.
        float lostDurabilityFactor = (1.0f - (item.AttritionData.CurrentDurability / item.AttritionData.Durability));

        return (int) (item.ItemData.Price * owner.RepairTag * repairer.RepairTag * lostDurabilityFactor);
    }

    public static void DoRepair (Item item, Trader owner, Trader repairer)
    {
        if (item.AttritionData != null)
        {
            int price = CalculateRepairPrice(item, owner, repairer);
            if (owner.CanAfford(price))
            {

                // Durability is restored to its maximum before the money changes hands.
                item.AttritionData.CurrentDurability = item.AttritionData.Durability;

                owner.CharacterComponent.SubtractMon(price);
                repairer.CharacterComponent.AddMon(price);

                if (owner.CharacterComponent.IsPlayer)
                {
                    NotifyManager.Instance.ShowCenterNotification("Item repaired");
                }
            }
            else
            {
                Debug.Log("[TradeService] (FAILED) Owner cannot afford the price.");
                if (owner.CharacterComponent.IsPlayer)
                {
                    NotifyManager.Instance.ShowCenterNotification("You don't have enough coins");
                }
                else
                {
                    NotifyManager.Instance.ShowCenterNotification(owner.CharacterComponent.GetName() + " don't have enough coins");
                }
            }
        }
        else
        {
            Debug.Log("[TradeService] (FAILED) Item doesn't have attrition.");
        }
    }

    #endregion
}
