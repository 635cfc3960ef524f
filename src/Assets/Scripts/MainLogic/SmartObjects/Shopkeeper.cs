/*
 * Runs a trade session between a shopkeeper character and whoever interacts with its SmartObject.
 * When the SmartObject raises OnPlayInteraction, PlayInteraction opens the shop window, subscribes
 * handlers to its events and fills it with prices computed for each negotiable-desk slot. The buy,
 * sell, repair and quantity-popup handlers call TradeService and then recompute every price
 * through RefreshNegotiableDesks. When useUpgrade is set, the vendor's inventory comes from the
 * preset of its current VendorsManager level, and the upgrade handlers check and spend mon, koku
 * and an upgrade item before rebuilding the inventory from the new preset. A static list holds
 * every shopkeeper between its Awake and its OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SmartObjects
{
    /// <summary>
    /// Trader and InventoryInitializer are fetched with GetComponent in Awake without a
    /// RequireComponent, so the same GameObject has to carry them as well.
    /// </summary>
    [RequireComponent(typeof(SmartObject)), AddComponentMenu("SmartObjects/MainLogic/Shopkeeper"), RequireComponent(typeof(CharacterComponent))]
    public class Shopkeeper : MonoBehaviour
    {
        /// <summary>
        /// Item id whose instances are counted when checking the koku cost of an upgrade, and
        /// removed when paying it.
        /// </summary>
        private const string KOKU_ID = "C_Rice_Bushel";
        /// <summary>
        /// The type is the key passed to VendorsManager and ItemsManager for level data and item
        /// categories. IAP vendors open straight into the in-app store.
        /// </summary>
        public enum ShopkeeperType
        {
            None,
            Smith,
            Merchant,
            FoodVendor,
            Priest,
            Trader,
            Knave,
            IAP
        }
        
        private const int ITEMS_SHOWN_ON_UPGRADE_WINDOW = 3;

        /// <summary>
        /// Filled in Awake and emptied in OnDestroy, so it lists exactly the shopkeepers that are
        /// currently alive.
        /// </summary>
        private static List<Shopkeeper> listOfAllCurrentShopkeepers = new List<Shopkeeper>();

        public static List<Shopkeeper> ListOfAllCurrentShopkeepers { get => listOfAllCurrentShopkeepers; }

        /// <summary>
        /// Passed to RefreshNegotiableDesk on both traders, so it limits which item subtypes can
        /// appear on either desk.
        /// </summary>
        [SerializeField]
        private List<ItemData.SubtypeEnum> allowedSubtypesInNegotiation;

        [SerializeField]
        private ShopkeeperType shopkeeperType;

        /// <summary>
        /// When true, the inventory is rebuilt from the level preset in Start and after each
        /// upgrade, and the level, title and upgrade controls are shown.
        /// </summary>
        [SerializeField]
        private bool useUpgrade;

        private SmartObject smartObject;
        
        public SmartObject SmartObject { get => smartObject; }

        private Trader shopkeeperTrader;

        /// <summary>
        /// Set in PlayInteraction and cleared on window close. OnShopStateChange checks it for null
        /// before reading it.
        /// </summary>
        private Trader interactorTrader;

        private Ui.UIShopWindow uiShopWindow;

        /// <summary>
        /// Together with the seller and buyer fields below, this holds the item chosen when the
        /// quantity popup opened. OnQuantityPopUpBuyButtonClick uses them to know what to trade and
        /// in which direction.
        /// </summary>
        private Item selectedItem;

        private Trader selectedItemSeller;

        private Trader selectedItemBuyer;

        /// <summary>
        /// All three arrays are indexed by desk slot. A null slot keeps the default 0, and a repair
        /// price is set only for items that have AttritionData.
        /// </summary>
        private int[] interactorItemsPrices;

        private int[] shopkeeperItemsPrices;

        private int[] repairItemsPrices;

        private InventoryInitializer inventoryInitializer;

        private VendorsManager.VendorLevelData vendorLevelData;

        /// <summary>
        /// Preview instances of the next level's fixed items. RefreshUpgradeNewItems destroys them
        /// and creates new ones on every call.
        /// </summary>
        private List<Item> newItems;

        public void Awake()
        {
            shopkeeperTrader = GetComponent<Trader>();
            smartObject = GetComponent<SmartObject>();
            inventoryInitializer = GetComponent<InventoryInitializer>();
            listOfAllCurrentShopkeepers.Add(this);
        }

        /// <summary>
        /// Upgrade vendors rebuild the inventory from the current level's preset before the desk is
        /// built, so the desk shows the items for that level.
        /// </summary>
        private void Start()
        {
            smartObject.OnPlayInteraction += PlayInteraction;
            
            if (useUpgrade)
            {
                inventoryInitializer.ClearListOfItems();
                vendorLevelData = VendorsManager.Instance.GetVendorLevelData(shopkeeperType);
                inventoryInitializer.BackPackPresetId = vendorLevelData.Preset;
                inventoryInitializer.Setup();
            }
            
            shopkeeperTrader.RefreshNegotiableDesk(allowedSubtypesInNegotiation);
        }
        
        /// <summary>
        /// Unsubscribes and leaves the static registry, so no destroyed shopkeeper stays reachable
        /// through it.
        /// </summary>
        private void OnDestroy()
        {
            smartObject.OnPlayInteraction -= PlayInteraction;
            listOfAllCurrentShopkeepers.Remove(this);
        }

        public void PlayInteraction()
        {
            // The interactor is the SmartObjectsInteractor that claimed the SmartObject through
            // SetInteractor before it played the interaction.
            interactorTrader = smartObject.GetInteractor().GetComponent<Trader>();

            uiShopWindow = Ui.UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UIShopWindow) as Ui.UIShopWindow;
            uiShopWindow.SetShopkeeperType(shopkeeperType, ItemsManager.Instance.GetShopkeeperItemsCategoriesData(shopkeeperType));
            uiShopWindow.SetShopkeeperAndInteractor(interactorTrader, shopkeeperTrader);
            // Handlers are subscribed each time the window opens and removed in
            // OnShopWindowCloseButtonClick, so each click is handled once per session.
            uiShopWindow.OnBuyButtonClick += OnBuyButtonClick;
            uiShopWindow.OnSellButtonClick += OnSellButtonclick;
            uiShopWindow.OnRepairButtonClick += OnRepairButtonClick;
            uiShopWindow.OnShopWindowCloseButtonClick += OnShopWindowCloseButtonClick;
            uiShopWindow.OnQuantityPopUpBuyButtonClick += OnQuantityPopUpBuyButtonClick;
            uiShopWindow.OnQuantityPopUpCancelButtonClick += OnQuantityPopUpCancelButtonClick;
            uiShopWindow.OnShopStateChange += OnShopStateChange;
            // The upgrade button is hidden first and shown again only for upgrade vendors that are
            // below their maximum level.
            uiShopWindow.SetUpgradeButtonActive(false);
            uiShopWindow.SetShopKeeperLevelAndTitleActive(useUpgrade);
            
            if (useUpgrade)
            {
                uiShopWindow.SetShopKeeperLevelAndTitle(
                    VendorsManager.Instance.GetVendorLevel(shopkeeperType),
                    VendorsManager.Instance.GetVendorLevelData(shopkeeperType).Title);
                uiShopWindow.OnOutsideUpgradeYesButtonClick += OnUpgradeYesButtonClick;
                uiShopWindow.OnOutsideUpgradeMenuButtonClick += OnOutsideUpgradeButtonClick;

                if (!VendorsManager.Instance.IsVendorOnMaxLevel(shopkeeperType))
                {
                    uiShopWindow.SetUpgradeButtonActive(true);
                }
            }
            
            uiShopWindow.OnOutsideInAppMenuButtonClick += OnResourcesButtonClick;

            // An IAP vendor has no goods of its own, so it opens in the InApp state and opens the
            // store at once.
            if (shopkeeperType != ShopkeeperType.IAP)
            {
                uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.Buy);
            }
            else
            {
                uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.InApp);
                OnResourcesButtonClick();
            }
            
            uiShopWindow.UpdateShopkeeperAndInteractorMoney(shopkeeperTrader.CharacterComponent.ButtonSpriteName, interactorTrader.CharacterComponent.GetMon());

            // Prices need both traders, so they are computed only after interactorTrader is
            // assigned. The HUD hidden on the next line is shown again on close.
            RefreshNegotiableDesks();
            HudManager.Instance.CloseHudWindow();
        }

        /// <summary>
        /// Rebuilds both desks, then prices each slot for a quantity of one, passing the seller
        /// first and the buyer second. For example, an interactor desk of [sword, null, armor]
        /// gives interactorItemsPrices [price(sword), 0, price(armor)]. Its repairItemsPrices holds
        /// values only where the item has AttritionData. The window then gets all three arrays and
        /// redraws.
        /// </summary>
        private void RefreshNegotiableDesks()
        {
            shopkeeperTrader.RefreshNegotiableDesk(allowedSubtypesInNegotiation);
            interactorTrader.RefreshNegotiableDesk(allowedSubtypesInNegotiation);

            interactorItemsPrices = new int[interactorTrader.NegotiableDesk.Count];
            shopkeeperItemsPrices = new int[shopkeeperTrader.NegotiableDesk.Count];
            repairItemsPrices = new int[interactorTrader.NegotiableDesk.Count];

            for (int i = 0; i < interactorTrader.NegotiableDesk.Count; i++)
            {
                if (interactorTrader.NegotiableDesk[i] != null)
                    interactorItemsPrices[i] = TradeService.CalculateTransactionPrice(interactorTrader.NegotiableDesk[i], 1, interactorTrader, shopkeeperTrader);
            }

            for (int i = 0; i < shopkeeperTrader.NegotiableDesk.Count; i++)
            {
                if (shopkeeperTrader.NegotiableDesk[i] != null)
                    shopkeeperItemsPrices[i] = TradeService.CalculateTransactionPrice(shopkeeperTrader.NegotiableDesk[i], 1, shopkeeperTrader, interactorTrader);
            }

            for (int i = 0; i < interactorTrader.NegotiableDesk.Count; i++)
            {
                if (interactorTrader.NegotiableDesk[i] != null && interactorTrader.NegotiableDesk[i].AttritionData != null)
                    repairItemsPrices[i] = TradeService.CalculateRepairPrice(interactorTrader.NegotiableDesk[i], interactorTrader, shopkeeperTrader);
            }

            uiShopWindow.UpdatePrices(interactorItemsPrices, shopkeeperItemsPrices, repairItemsPrices);
            
            
            uiShopWindow.UpdateShop();
        }

        /// <summary>
        /// Undoes PlayInteraction: closes the window, removes the handlers, restores the HUD and
        /// its counters, then calls FreeInteraction and EndInteraction. EndInteraction clears the
        /// SmartObject's interactor and makes it available again.
        /// </summary>
        private void OnShopWindowCloseButtonClick()
        {
            Ui.UIManager.Instance.CloseWindow(Ui.UIEnumIdentifier.UIShopWindow);

            uiShopWindow.OnBuyButtonClick -= OnBuyButtonClick;
            uiShopWindow.OnSellButtonClick -= OnSellButtonclick;
            uiShopWindow.OnRepairButtonClick -= OnRepairButtonClick;
            uiShopWindow.OnShopWindowCloseButtonClick -= OnShopWindowCloseButtonClick;
            uiShopWindow.OnQuantityPopUpBuyButtonClick -= OnQuantityPopUpBuyButtonClick;
            uiShopWindow.OnQuantityPopUpCancelButtonClick -= OnQuantityPopUpCancelButtonClick;
            
            if (useUpgrade)
            {
                uiShopWindow.OnOutsideUpgradeMenuButtonClick -= OnOutsideUpgradeButtonClick;
                uiShopWindow.OnOutsideUpgradeYesButtonClick -= OnUpgradeYesButtonClick;
            }

            uiShopWindow.OnOutsideInAppMenuButtonClick -= OnResourcesButtonClick;

            interactorTrader = null;
            HudManager.Instance.ShowHudWindow();
            HudManager.Instance.UpdatePlayerMoney();
            HudManager.Instance.UpdateReadItems();
            HudManager.Instance.UpdatePlayerCharm();

            smartObject.FreeInteraction();
            smartObject.EndInteraction();
        }

        /// <summary>
        /// Runs only when the IAP manager exists. Its two subscriptions are removed either when the
        /// store window closes or when a connection problem is reported.
        /// </summary>
        private void OnResourcesButtonClick()
        {
            if(Iap.BushidoIapManager.Instance != null)
            {
                Iap.BushidoIapManager.Instance.OnStoreWindowClose += OnIapStoreWindowClose;
                Iap.BushidoIapManager.Instance.OnConnectionProblem += OnInAppConnectionProblem;
                Iap.BushidoIapManager.Instance.OpenStoreWindow(uiShopWindow);
            }
        }

        /// <summary>
        /// On a connection failure, ordinary vendors fall back to the Buy state with fresh money
        /// values. An IAP vendor has nothing else to show, so the whole shop closes.
        /// </summary>
        private void OnInAppConnectionProblem()
        {
            Iap.BushidoIapManager.Instance.OnConnectionProblem -= OnInAppConnectionProblem;
            Iap.BushidoIapManager.Instance.OnStoreWindowClose -= OnIapStoreWindowClose;
            
            if (shopkeeperType != ShopkeeperType.IAP)
            {
                uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.Buy);
                uiShopWindow.UpdateShopkeeperAndInteractorMoney(shopkeeperTrader.CharacterComponent.ButtonSpriteName, interactorTrader.CharacterComponent.GetMon());
            }
            else
            {
                OnShopWindowCloseButtonClick();
            }
        }

        private void OnIapStoreWindowClose()
        {
            // Shows the level and title again for upgrade vendors once the store window is gone.
            uiShopWindow.SetShopKeeperLevelAndTitleActive(useUpgrade);
            Iap.BushidoIapManager.Instance.OnConnectionProblem -= OnInAppConnectionProblem;
            Iap.BushidoIapManager.Instance.OnStoreWindowClose -= OnIapStoreWindowClose;
        }

		/// <summary>
		/// Refreshes the money display on every state change except InApp. The null checks skip
		/// state changes that arrive after the window was closed.
		/// </summary>
		private void OnShopStateChange(Ui.UIShopWindow.ShopState shopState)
		{
			if (shopState != Ui.UIShopWindow.ShopState.InApp 
			    && uiShopWindow != null
			    && interactorTrader != null) {
				uiShopWindow.UpdateShopkeeperAndInteractorMoney (shopkeeperTrader.CharacterComponent.ButtonSpriteName, interactorTrader.CharacterComponent.GetMon ());
			}
		}

		/// <summary>
		/// Stackable items with a quantity above 1 open the quantity popup with the unit price and
		/// the buyer's money, and the trade waits for the popup. Anything else is traded at once as
		/// its whole stack: a sword with Quantity 1 is sold immediately, while 20 arrows open the
		/// popup.
		/// </summary>
		private void OnBuyButtonClick(int slot)
		{
			if (shopkeeperTrader.NegotiableDesk[slot].ItemData.UseQuantity && shopkeeperTrader.NegotiableDesk[slot].ItemData.Quantity > 1)
			{
				selectedItem = shopkeeperTrader.NegotiableDesk[slot];
				selectedItemSeller = shopkeeperTrader;
				selectedItemBuyer = interactorTrader;

				uiShopWindow.ShowQuantityPopUp(shopkeeperTrader.NegotiableDesk[slot].ItemData.Quantity, TradeService.CalculateTransactionPrice(shopkeeperTrader.NegotiableDesk[slot], 1, shopkeeperTrader, interactorTrader), interactorTrader.CharacterComponent.GetMon(), true);
			}
			else
			{
				TradeService.DoTransaction(shopkeeperTrader.NegotiableDesk[slot], shopkeeperTrader.NegotiableDesk[slot].ItemData.Quantity, shopkeeperTrader, interactorTrader);
				uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.Buy);
				RefreshNegotiableDesks();
			}

			uiShopWindow.UpdateShopkeeperAndInteractorMoney(shopkeeperTrader.CharacterComponent.ButtonSpriteName, interactorTrader.CharacterComponent.GetMon());
		}
        
        /// <summary>
        /// Mirrors OnBuyButtonClick with the roles swapped. The popup gets the shopkeeper's money
        /// because the shopkeeper is the buyer here, and false marks it as a sale.
        /// </summary>
        private void OnSellButtonclick(int slot)
        {
            if (interactorTrader.NegotiableDesk[slot].ItemData.UseQuantity && interactorTrader.NegotiableDesk[slot].ItemData.Quantity > 1)
            {
				selectedItem = interactorTrader.NegotiableDesk[slot];
                selectedItemSeller = interactorTrader;
                selectedItemBuyer = shopkeeperTrader;

                uiShopWindow.ShowQuantityPopUp(interactorTrader.NegotiableDesk[slot].ItemData.Quantity, TradeService.CalculateTransactionPrice(interactorTrader.NegotiableDesk[slot], 1, interactorTrader, shopkeeperTrader), shopkeeperTrader.CharacterComponent.GetMon(), false);
            }
            else
            {
                TradeService.DoTransaction(interactorTrader.NegotiableDesk[slot], interactorTrader.NegotiableDesk[slot].ItemData.Quantity, interactorTrader, shopkeeperTrader);
                uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.Sell);
                RefreshNegotiableDesks();
            }

            uiShopWindow.UpdateShopkeeperAndInteractorMoney(shopkeeperTrader.CharacterComponent.ButtonSpriteName, interactorTrader.CharacterComponent.GetMon());
        }

        /// <summary>
        /// The slot indexes only the repairable items, not the raw desk. With a desk of [sword
        /// (attrition), null, potion (none), armor (attrition)], slot 1 selects the armor.
        /// </summary>
        private void OnRepairButtonClick(int slot)
        {
            TradeService.DoRepair(interactorTrader.NegotiableDesk.FindAll(item => item != null && item.AttritionData != null)[slot], interactorTrader, shopkeeperTrader);
            uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.Repair);
            RefreshNegotiableDesks();
            uiShopWindow.UpdateShopkeeperAndInteractorMoney(shopkeeperTrader.CharacterComponent.ButtonSpriteName, interactorTrader.CharacterComponent.GetMon());
            RefreshNegotiableDesks();
        }

        /// <summary>
        /// Completes the trade set up in OnBuyButtonClick or OnSellButtonclick, using the stored
        /// item, seller and buyer with the quantity picked in the popup.
        /// </summary>
        private void OnQuantityPopUpBuyButtonClick(int quantity)
        {
            TradeService.DoTransaction(selectedItem, quantity, selectedItemSeller, selectedItemBuyer);
            uiShopWindow.CloseQuantityPopUp();
            uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.Buy);
            RefreshNegotiableDesks();
            uiShopWindow.UpdateShopkeeperAndInteractorMoney(shopkeeperTrader.CharacterComponent.ButtonSpriteName, interactorTrader.CharacterComponent.GetMon());
        }

        private void OnQuantityPopUpCancelButtonClick()
        {
            uiShopWindow.CloseQuantityPopUp();
        }
        
        /// <summary>
        /// Checks the next level's three costs against the interactor. Mon is compared with Price,
        /// koku with the count of separate koku items, and the upgrade item with its stack
        /// Quantity. A cost of 0 counts as met. For example, with Koku 3 and only two koku items
        /// held, hasTheKoku stays false and the Yes button is disabled.
        /// </summary>
        private void OnOutsideUpgradeButtonClick()
        {
            if (!VendorsManager.Instance.IsVendorOnMaxLevel(shopkeeperType))
            {
                VendorsManager.VendorLevelData vendorNextLevelData = VendorsManager.Instance.GetVendorNextLevelData(shopkeeperType);
                // This instance exists only to read the upgrade item's id and name, and it is
                // destroyed once the menu is configured.
                Item upgradeItem = ItemsManager.Instance.InstantiateItem(VendorsManager.Instance.GetVendorUpgradeItemId(shopkeeperType));
                bool hasTheMon = interactorTrader.CharacterComponent.GetMon() >= vendorNextLevelData.Price ? true : false;
                
                bool hasTheKoku = false; 
                if (vendorNextLevelData.Koku > 0)
                {
                    Item[] kokus;
                    if (interactorTrader.Equipment.TryGetAllItemsById(KOKU_ID, out kokus))
                    {
                        hasTheKoku = kokus.Length >= vendorNextLevelData.Koku ? true : false;
                    }
                }
                else
                {
                    hasTheKoku = true;
                }

                bool hasTheItem = false;
                if (vendorNextLevelData.Item > 0)
                {
                    Item item;
                    if (interactorTrader.Equipment.TryGetItemById(upgradeItem.ItemData.Id, out item))
                    {
                        hasTheItem = vendorNextLevelData.Item <= item.ItemData.Quantity ? true : false;
                    }
                }
                else
                {
                    hasTheItem = true;
                }
                
                // Builds the preview of the items the next level adds, shown in the upgrade menu.
                RefreshUpgradeNewItems(vendorNextLevelData);

                uiShopWindow.SetUpgradeItems(newItems);

                uiShopWindow.ConfigureUpgrade(vendorNextLevelData, upgradeItem.ItemData.Name, hasTheMon, hasTheKoku, hasTheItem);
                
                Destroy(upgradeItem.gameObject);
                
                if (hasTheItem && hasTheKoku != false && hasTheMon != false)
                {
                    uiShopWindow.EnableUpgradeYesButton();
                }
                else
                {
                    uiShopWindow.DisableUpgradeYesButton();
                }
            }
        }

        /// <summary>
        /// The vendor is upgraded first, so GetVendorLevelData now returns the level that was just
        /// bought, whose costs are the ones the menu showed as next-level data. Mon is then
        /// subtracted, the first Koku koku items are unpacked, and the upgrade item's stack is
        /// reduced, unpacking it when it reaches 0. After that, state is saved and the inventory is
        /// rebuilt from the new preset.
        /// </summary>
        private void OnUpgradeYesButtonClick()
        {
            VendorsManager.Instance.UpgradeVendor(shopkeeperType);
            
            VendorsManager.VendorLevelData vendorLevelData = VendorsManager.Instance.GetVendorLevelData(shopkeeperType);

            PlayerComponent.Instance.SubtractMon(vendorLevelData.Price);

            if (vendorLevelData.Koku > 0)
            {
                Item[] kokus;
                if (interactorTrader.Equipment.TryGetAllItemsById(KOKU_ID, out kokus))
                {
                    for (int i = 0; i < vendorLevelData.Koku; i++)
                    {
                        interactorTrader.Backpack.Unpack(kokus[i]);
                    }
                }
            }

            if (vendorLevelData.Item > 0)
            {
                Item item;
                if (interactorTrader.Equipment.TryGetItemById(VendorsManager.Instance.GetVendorUpgradeItemId(shopkeeperType), out item))
                {
                    item.ItemData.Quantity -= vendorLevelData.Item;
                    if (item.ItemData.Quantity <= 0)
                    {
                        interactorTrader.Backpack.Unpack(item);
                    }
                }
            }
            
            PersistenceManager.Instance.SaveStateData();
            
            inventoryInitializer.ClearListOfItems();
            inventoryInitializer.BackPackPresetId = vendorLevelData.Preset;
            inventoryInitializer.Setup();
            uiShopWindow.SetShopKeeperLevelAndTitle(VendorsManager.Instance.GetVendorLevel(shopkeeperType), VendorsManager.Instance.GetVendorLevelData(shopkeeperType).Title);

            // At the maximum level, the shop returns to Buy and the upgrade button is hidden.
            // Otherwise the menu is rebuilt for the following level.
            if (VendorsManager.Instance.IsVendorOnMaxLevel(shopkeeperType))
            {
                uiShopWindow.SetShopState(Ui.UIShopWindow.ShopState.Buy);
                uiShopWindow.SetUpgradeButtonActive(false);
            }
            else
            {
                OnOutsideUpgradeButtonClick();
            }
            RefreshNegotiableDesks();
            
            NotifyManager.Instance.ShowCenterNotification("Thank you! Now check out my new items for sale!");
        }

        /// <summary>
        /// At the maximum level nothing is rebuilt, and any earlier preview list is left as it is.
        /// </summary>
        private void RefreshUpgradeNewItems(VendorsManager.VendorLevelData vendorLevelData)
        {
            if (!VendorsManager.Instance.IsVendorOnMaxLevel(shopkeeperType))
            {
                // Earlier preview instances are destroyed before being replaced, so repeated menu
                // openings do not pile up item objects.
                if (newItems != null)
                {
                    foreach (Item item in newItems)
                    {
                        Destroy(item.gameObject);
                    }
                }
                
                newItems = new List<Item>();
                List<string> fixedItems = ItemsManager.Instance.GetPresetFixedItemList(vendorLevelData.Preset);
                for (int i = 0; i < fixedItems.Count; i++)
                {
                    newItems.Add(ItemsManager.Instance.InstantiateItem(fixedItems[i]));
                }
            }
        }
    }
}
