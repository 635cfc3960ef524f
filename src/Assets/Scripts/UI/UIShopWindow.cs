/*
 * Runs a shop window that lists, filters, showcases and details items from two desks, the
 * interactor's and the shopkeeper's, for buying, selling and repairing, and also shows an upgrade
 * panel and an in-app purchase catalog. Outside code supplies the traders, the shopkeeper type and
 * categories, and price arrays that run index by index alongside the desks. It then calls
 * SetShopState and UpdateShop to redraw. Taps on slots, filters and menu buttons change
 * currentState, currentCategorie and catalogItemIndex and redraw the window. Buy, sell, repair,
 * upgrade and in-app choices go outward through the public Action fields, each invoked only when
 * set. The detail panel is filled by coroutines that wait for the end of the frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SmartObjects;
using static SmartObjects.Shopkeeper;
using UnityEngine;
using System.Linq;

namespace Ui
{
    public class UIShopWindow : UIBaseWindow
    {
        /// <summary>
        /// Display scaling for raw item stats in the catalog panels. Weapon stats are multiplied,
        /// then floored or ceiled. Armor stats have a constant subtracted and are then multiplied
        /// or divided. ENCUMBRANCE_DIVIDER is used negated, so a value below the subtraction
        /// constant turns into a positive encumbrance figure.
        /// </summary>
        private const int RANGER_MULTIPLIER = 4;
        private const int DAMEGE_MULTIPLIER = 5;
        private const int SPEED_MULTIPLIER = 5;
        private const int DEFENSE_MULTIPLIER = 5;
        private const int CRITICAL_MULTIPLIER = 3;
        private const int PROTECTION_MULTIPLIER = 10;
        private const int PROTECTION_SUBSTRACTION = 1;
        private const float ENCUMBRANCE_DIVIDER = 0.05f;
        private const int ENCUMBRANCE_SUBSTRACTION = 1;
        private const int DEFLECTION_DIVISOR = 2;

        /// <summary>
        /// Selects which panels SetShopState shows and which desk, price array and outgoing action
        /// the catalog and action button use. InApp is the state behind the supplies/resources menu
        /// button.
        /// </summary>
        public enum ShopState
        {
            Buy,
            InApp,
            Upgrade,
            Sell,
            Repair
        }

        /// <summary>
        /// Money label written by UpdateShopkeeperAndInteractorMoney with group separators.
        /// </summary>
        [SerializeField] private UILabel playerMon;
        [SerializeField] private UISprite shopkeeperBust;
        [SerializeField] private UIScrollView itemsScrollView;
        [SerializeField] private UIGrid itemsGrid;

        [SerializeField] private GameObject levelAndTitleContainer;
        [SerializeField] private UILabel shopkeeprLevel;
        [SerializeField] private UILabel shopkeeperTitle;

        [SerializeField] private UISprite closeButtonSprite;
        /// <summary>
        /// Sprite the close button takes while a catalog entry is open in Buy or InApp, signalling
        /// that it returns to the list instead of closing the window.
        /// </summary>
        [SerializeField] private string returnSpriteName;

        [Header("Menu Buttons - Containers")]
        [SerializeField] private GameObject buyButtonContainer;
        [SerializeField] private GameObject inAppButtonContainer;
        [SerializeField] private GameObject upgradeButtonContainer;
        [SerializeField] private GameObject sellButtonConatiner;
        [SerializeField] private GameObject repairButtonContainer;
        
        [Header("Menu Buttons - Active and Inactive sprites")]
        [SerializeField] private GameObject buyButtonActive;
        [SerializeField] private GameObject buyButtonInactive;
        [SerializeField] private GameObject suppliesButtonActive;
        [SerializeField] private GameObject suppliesButtonInactive;
        [SerializeField] private GameObject upgradeButtonActive;
        [SerializeField] private GameObject upgradeButtonInactive;
        [SerializeField] private GameObject sellButtonActive;
        [SerializeField] private GameObject sellButtonInactive;
        [SerializeField] private GameObject repairButtonActive;
        [SerializeField] private GameObject repairButtonInactive;

        [Header("ScrollView")]
        [SerializeField] private GameObject scrollViewContainer;
        /// <summary>
        /// Pooled list slots, reused in order. UpdateScrollViewSlots needs at least as many as
        /// there are distinct item ids in the current category.
        /// </summary>
        [SerializeField] private UIShopDragAndDropItem[] itemSlots;

        [Header("Filter")] 
        [SerializeField] private GameObject filterPanel;
        [SerializeField] private UISprite filterMenuButtonSprite;
        [SerializeField] private GameObject filterOpenContainer;
        [SerializeField] private UISprite filterOpenBacground;
        /// <summary>
        /// Pooled category buttons, one per shopkeeper category. The array must be at least as long
        /// as the shopkeeper's category list.
        /// </summary>
        [SerializeField] private UIShopFilterCategorie[] filterOpenButtons;

        [Header("Showcase")] 
        [SerializeField] private GameObject showcaseContainer;
        /// <summary>
        /// Up to three of these are filled by UpdateShowCaseSlots, because that method stops adding
        /// items at three.
        /// </summary>
        [SerializeField] private UIShopShowcaseItem[] showcaseItemSlots;

        [SerializeField] private UIShopQuantityPopUp quantityPopUp;

        [Header("Catalog")]
        [SerializeField] private GameObject catalogContainer;
        [SerializeField] private UILabel itemName;
        [SerializeField] private UITexture itemTexture;
        [SerializeField] private UISprite frameSprite;
        [SerializeField] private UILabel itemDescription;
        [SerializeField] private UILabel itemInAppDescription;
        [SerializeField] private UILabel itemPrice;
        [SerializeField] private GameObject itemPriceMon;
        [SerializeField] private UIProgressBar itemDurabilityBar;
        [SerializeField] private UISprite itemDurabilityBarForeground;
        [SerializeField] private UILabel itemDurabilityOrQuantityLabel;
        [SerializeField] private UIButton actionButton;
        [SerializeField] private UISprite actionButtonSprite;
        [SerializeField] private UILabel actionButtonLabel;

        [Header("Catalog - Weapon")]
        [SerializeField] private GameObject weaponContainer;
        [SerializeField] private UILabel weaponRangeLabel;
        [SerializeField] private UILabel weaponDamageLabel;
        [SerializeField] private UILabel weaponSpeedLabel;
        [SerializeField] private UILabel weaponDefenseLabel;
        [SerializeField] private UILabel weaponCriticalLabel;
        [SerializeField] private UILabel weaponDurabilityLabel;

        [Header("Catalog - Helm and Armor")]
        [SerializeField] private GameObject helmAndArmorContainer;
        [SerializeField] private UILabel helmAndArmorProtectionLabel;
        [SerializeField] private UILabel helmAndArmorEncumbranceLabel;
        [SerializeField] private UILabel helmAndArmorDeflectionLabel;
        [SerializeField] private UILabel helmAndArmorDurabilityLabel;

        [Header("Catalog - General")]
        [SerializeField] private GameObject generalContainer;
        [SerializeField] private UILabel generalEffectDescriptionLabel;

        [Header("Upgrade")]
        [SerializeField] private GameObject upgradeContainer;
        [SerializeField] private UILabel upgradeDialog;
        [SerializeField] private UIButton upgradeYesButton;
        [SerializeField] private UILabel upgradeYesButtonLabel;
        /// <summary>
        /// Colour applied to the Yes button sprite and label when it is disabled. The enabled
        /// colours are captured from the scene in Initialize.
        /// </summary>
        [SerializeField] private Color upgradeYesButtonDisableColor;
        /// <summary>
        /// Pooled upgrade slots. SetUpgradeItems caps its distinct items at this array's length.
        /// </summary>
        [SerializeField] private UIShopShowcaseItem[] upgradeItems;

        [Header("Upgrade - Mon")]
        [SerializeField] private UILabel monQuantity;
        [SerializeField] private GameObject monCheck;

        [Header("Upgrade - Koku")]
        [SerializeField] private UILabel kokuQuantity;
        [SerializeField] private GameObject kokuCheck;

        [Header("Upgrade - Scroll")]
        [SerializeField] private UILabel scrollQuantity;
        [SerializeField] private UILabel scrollName;
        [SerializeField] private GameObject scrollCheck;

        [Header("InApp")]
        [SerializeField] private GameObject inAppContainer;
        [SerializeField] private UIScrollView inAppScrollViewPanel;
        [SerializeField] private UIGrid inAppItemsGrid;
        /// <summary>
        /// Exposed through InAppItemSlots so outside code can fill the in-app product list, which
        /// this class only shows and hides.
        /// </summary>
        [SerializeField] private UIShopInAppItem[] inAppItemSlots;
        [SerializeField] private GameObject inAppCatalogBundleItemsContainer;
        [SerializeField] private UIShopInAppCatalogBundle inAppCatalogBundle;
        [SerializeField] private UIGrid inAppCatalogItemsGrid;
        /// <summary>
        /// Slots for the distinct items of an in-app bundle. Slot k corresponds to
        /// inAppBundleItemsIndex[k].
        /// </summary>
        [SerializeField] private UIShopInAppCatalogItem[] inAppCatalogItemSlots;

        [Header("Input blocker")]
        [SerializeField] private GameObject inputBlocker;

        [Header("Iap Storage Notification")] 
        [SerializeField] private GameObject iapStorageNotification;

        /// <summary>
        /// Receives catalogItemIndex, an index into the shopkeeper's desk, when the action button
        /// is pressed in Buy.
        /// </summary>
        public Action<int> OnBuyButtonClick;
        /// <summary>
        /// Receives catalogItemIndex, an index into the interactor's desk, when the action button
        /// is pressed in Sell. OnRepairButtonClick below gets the same kind of index in Repair.
        /// </summary>
        public Action<int> OnSellButtonClick;
        public Action<int> OnRepairButtonClick;
        public Action OnShopWindowCloseButtonClick;
        public Action<int> OnQuantityPopUpBuyButtonClick;
        public Action OnQuantityPopUpCancelButtonClick;

        /// <summary>
        /// Raised at the end of SetShopState, after every panel and menu button has been switched
        /// for the new state.
        /// </summary>
        public Action<ShopState> OnShopStateChange;
        public Action OnOutsideUpgradeMenuButtonClick;
        public Action OnOutsideUpgradeYesButtonClick;
        public Action OnOutsideUpgradeNoButtonClick;
        public Action<int> OnOutsideUpgradeItemClick;
        public Action OnOutsideInAppMenuButtonClick;

        /// <summary>
        /// Receives the product id of a tapped in-app list entry. Outside code answers by calling
        /// PopulateInAppCatalog.
        /// </summary>
        public Action<string> OnOutsideInAppItemClick;
        public Action OnInAppBuyButtonClick;
        public Action OnInAppNotificationConfirm;

        /// <summary>
        /// Drives which desk, price array and panels are used. It is set only by SetShopState.
        /// </summary>
        private ShopState currentState;
        private Trader interactor;
        private Trader shopkeeper;
        /// <summary>
        /// Prices parallel to interactor.NegotiableDesk, read at catalogItemIndex in Sell.
        /// </summary>
        private int[] interactorItemsPrices;
        /// <summary>
        /// Prices parallel to shopkeeper.NegotiableDesk, read by the showcase and by the Buy
        /// catalog.
        /// </summary>
        private int[] shopkeeperItemsPrices;
        /// <summary>
        /// Read at catalogItemIndex in Repair, which is an index into the interactor's full desk,
        /// so this array is indexed like interactor.NegotiableDesk.
        /// </summary>
        private int[] repairItemsPrices;
        private ShopkeeperType shopkeeperType;
        private ItemsManager.ShopkeeperItemsCategoriesData shopkeeperItemsCategoriesData;
        /// <summary>
        /// Close button sprite captured in Initialize. SetCatalogActive puts it back when the
        /// catalog is hidden or the state is not Buy or InApp.
        /// </summary>
        private string closeSpriteName;

        private bool isShowcaseActive;
        private bool isCatalogActive;
        /// <summary>
        /// Index into the active state's desk of the item shown in the catalog, or -1 when none is
        /// chosen. UpdateScrollViewSlots highlights the slot whose reference index equals it.
        /// </summary>
        private int catalogItemIndex;
        /// <summary>
        /// Starts as All but is replaced by the shopkeeper's first category in SetShopkeeperType
        /// and whenever Sell or Repair is entered.
        /// </summary>
        private ItemsManager.ItemCategorieEnum currentCategorie = ItemsManager.ItemCategorieEnum.All;
        private bool isFiltersOpen;
        private UISprite upgradeYesButtonSprite;
        private Color upgradeYesButtonEnableColor;
        private Color upgradeYesButtonLabelEnableColor;

        /// <summary>
        /// True when the bundle tile, not one of its items, is selected. It decides which catalog
        /// tile is highlighted.
        /// </summary>
        private bool isInAppCatalogBundleSelected;
        private int currentInAppCatalogItemIndex;
        /// <summary>
        /// For each bundle item slot, the position in inAppBundleItems of the first item with that
        /// id. It is rebuilt by PopulateInAppCatalogItems.
        /// </summary>
        private List<int> inAppBundleItemsIndex;
        private InAppBundleData inAppBundleData;
        /// <summary>
        /// Item components of the bundle currently shown. PopulateInAppCatalog destroys their
        /// GameObjects before replacing them with a new bundle.
        /// </summary>
        private Item[] inAppBundleItems;

        /// <summary>
        /// Snapshot of the bundle product's texts and texture name, kept so
        /// OnInAppCatalogBundleClick can redisplay the bundle after an item inside it was viewed.
        /// </summary>
        private class InAppBundleData
        {
            public readonly string productName;
            public readonly string textureName;
            public readonly string flavor;
            public readonly string description;
            public readonly string price;

            public InAppBundleData(string productName, string textureName, string flavor, string description, string price)
            {
                this.productName = productName;
                this.textureName = textureName;
                this.flavor = flavor;
                this.description = description;
                this.price = price;
            }
        }
        
        public UIShopInAppItem[] InAppItemSlots
        {
            get { return inAppItemSlots; }
            set { inAppItemSlots = value; }
        }

        /// <summary>
        /// Captures the Yes button's enabled sprite and label colours before anything can disable
        /// it, so EnableUpgradeYesButton can restore them. It also captures the close sprite name
        /// for SetCatalogActive. The window then starts hidden: no interaction, alpha 0,
        /// deactivated.
        /// </summary>
        public override void Initialize()
        {
            upgradeYesButtonSprite = upgradeYesButton.GetComponent<UISprite>();
            upgradeYesButtonEnableColor = upgradeYesButtonSprite.color;
            upgradeYesButtonLabelEnableColor = upgradeYesButtonLabel.color;
            closeSpriteName = closeButtonSprite.spriteName;
            DisableInteraction();
            Panel.alpha = 0.0f;
            Deactivate();
        }

        /// <summary>
        /// Reverses Initialize and Close: activates first, then makes the panel visible, then
        /// enables interaction.
        /// </summary>
        public override void Show()
        {
            Activate();
            Panel.alpha = 1.0f;
            EnableInteraction();
        }

        /// <summary>
        /// Hides the window and stops its coroutines, so a pending catalog fill does not write to
        /// labels after closing. It then resets the action button to enabled and recolours it and
        /// the mon quantity label.
        /// </summary>
        public override void Close()
        {
            DisableInteraction();
            Panel.alpha = 0.0f;
            Deactivate();
            StopAllCoroutines();
            actionButton.enabled = true;
            actionButtonSprite.color = upgradeYesButtonEnableColor;
            actionButtonLabel.color = upgradeYesButtonEnableColor;
            monQuantity.color = upgradeYesButtonEnableColor;
        }

        /// <summary>
        /// Stores the type and categories, then shows the menu buttons the type allows. An IAP
        /// shopkeeper hides Buy, Upgrade and Sell, and only a Smith shows Repair. The in-app button
        /// is not changed here. A non-null category list must have at least one entry, because its
        /// first entry becomes the current category.
        /// </summary>
        public void SetShopkeeperType(ShopkeeperType type, ItemsManager.ShopkeeperItemsCategoriesData itemsCategoriesData)
        {
            shopkeeperType = type;
            shopkeeperItemsCategoriesData = itemsCategoriesData;
            if (shopkeeperItemsCategoriesData != null && shopkeeperItemsCategoriesData.Categories != null)
            {
                currentCategorie = shopkeeperItemsCategoriesData.Categories[0];
            }
            SetBuyButtonActive(type != ShopkeeperType.IAP);
            SetUpgradeButtonActive(type != ShopkeeperType.IAP);
            SetSellButtonActive(type != ShopkeeperType.IAP);
            SetRepairButtonActive(type == ShopkeeperType.Smith);
            
        }

        public void SetShopKeeperLevelAndTitleActive(bool value)
        {
            levelAndTitleContainer.SetActive(value);
        }

        /// <summary>
        /// The level is written with int.ToString, so 3 shows as "3".
        /// </summary>
        public void SetShopKeeperLevelAndTitle(int level, string title)
        {
            shopkeeprLevel.text = level.ToString();
            shopkeeperTitle.text = title;
        }

        /// <summary>
        /// Both traders must be set before any state other than Upgrade or InApp is shown, because
        /// desk lookups go through them.
        /// </summary>
        public void SetShopkeeperAndInteractor(Trader interactor, Trader shopkeeper)
        {
            this.interactor = interactor;
            this.shopkeeper = shopkeeper;
        }

        /// <summary>
        /// currentState is assigned first because CategorieFristItemIndex, called in the
        /// Sell/Repair case, branches on it. Buy clears the selection and shows the showcase. Sell
        /// and Repair go back to the first shopkeeper category and preselect its first matching
        /// desk item, which makes the catalog open at once when UpdateShop runs. Filters and the
        /// list are hidden only in Upgrade and InApp. Each menu button shows its active sprite for
        /// its own state and its inactive sprite otherwise.
        /// </summary>
        public void SetShopState(ShopState newState)
        {
            currentState = newState;

            switch (currentState)
            {
                case ShopState.Buy:
                    SetShowcaseActive(true);
                    SetCatalogActive(false);
                    catalogItemIndex = -1;
                    break;

                case ShopState.InApp:
                    SetCatalogActive(false);
                    SetShowcaseActive(false);
                    SetInAppScrollViewActive(true);
                    // Scrolls the in-app list back to its start each time InApp is entered.
                    inAppScrollViewPanel.ResetPosition();
                    break;

                case ShopState.Upgrade:
                    SetCatalogActive(false);
                    SetShowcaseActive(false);
                    break;

                case ShopState.Sell:
                case ShopState.Repair:
                    // Needs shopkeeperItemsCategoriesData with at least one category, since index
                    // 0 is read without a check.
                    currentCategorie = shopkeeperItemsCategoriesData.Categories[0];
                    catalogItemIndex = CategorieFristItemIndex(currentCategorie);
                    break;
            }

            // Any open bundle panel is hidden on every state change. PopulateInAppCatalog shows it
            // again when a bundle is chosen.
            SetInAppCatalogBundleItemsActive(false);

            SetFiltersActive(currentState != ShopState.Upgrade && currentState != ShopState.InApp);
            SetScrollViewActive(currentState != ShopState.Upgrade && currentState != ShopState.InApp);
            SetUpgradeActive(currentState == ShopState.Upgrade);
            SetInAppActive(currentState == ShopState.InApp);

            buyButtonActive.SetActive(currentState == ShopState.Buy);
            suppliesButtonActive.SetActive(currentState == ShopState.InApp);
            upgradeButtonActive.SetActive(currentState == ShopState.Upgrade);
            sellButtonActive.SetActive(currentState == ShopState.Sell);
            repairButtonActive.SetActive(currentState == ShopState.Repair);

            buyButtonInactive.SetActive(currentState != ShopState.Buy);
            suppliesButtonInactive.SetActive(currentState != ShopState.InApp);
            upgradeButtonInactive.SetActive(currentState != ShopState.Upgrade);
            sellButtonInactive.SetActive(currentState != ShopState.Sell);
            repairButtonInactive.SetActive(currentState != ShopState.Repair);

            // Refreshes the filter button sprite, because Sell and Repair may just have changed
            // the category.
            UpdateFilters();
            itemsScrollView.ResetPosition();

            // The listener is called after the window is fully switched, so it sees the new
            // panels.
            if (OnShopStateChange != null)
            {
                OnShopStateChange(newState);
            }
        }

        private void SetScrollViewActive(bool value)
        {
            scrollViewContainer.SetActive(value);
        }

        /// <summary>
        /// The arrays are stored by reference and read by desk index. Each must be at least as long
        /// as the desk it pairs with: interactor and repair prices with the interactor's desk,
        /// shopkeeper prices with the shopkeeper's desk.
        /// </summary>
        public void UpdatePrices(int[] interactorPrices, int[] shopkeeperPrices, int[] repairPrices)
        {
            interactorItemsPrices = interactorPrices;
            shopkeeperItemsPrices = shopkeeperPrices;
            repairItemsPrices = repairPrices;
        }

        /// <summary>
        /// Redraws the list, showcase and catalog for currentState from the current desks and
        /// selection. In Sell and Repair the catalog is shown only when the interactor has a desk
        /// and the current category has a qualifying item. Repair lists only items with attrition
        /// data that are not broken and below full durability, the same test
        /// CategorieFristItemIndex uses. InApp and Upgrade redraw nothing here. The catalog refresh
        /// at the end reads catalogItemIndex, so that index must point into the active desk
        /// whenever the catalog is active.
        /// </summary>
        public void UpdateShop()
        {
            switch (currentState)
            {
                case ShopState.Buy:
                    if (isShowcaseActive)
                    {
                        UpdateShowCaseSlots();
                    }
                    UpdateScrollViewSlots(shopkeeper.NegotiableDesk);
                    break;
                    
                case ShopState.InApp:
                    break;

                case ShopState.Upgrade:
                    break;

                case ShopState.Sell:
                    SetShowcaseActive(false);
                    if (interactor.NegotiableDesk != null && CategorieFristItemIndex(currentCategorie) != -1)
                    {
                        SetCatalogActive(true);
                    }
                    else
                    {
                        SetCatalogActive(false);
                    }
                    UpdateScrollViewSlots(interactor.NegotiableDesk);
                    break;
                    
                case ShopState.Repair:
                    SetShowcaseActive(false);
                    if (interactor.NegotiableDesk != null && CategorieFristItemIndex(currentCategorie) != -1)
                    {
                        SetCatalogActive(true);
                    }
                    else
                    {
                        SetCatalogActive(false);
                    }
                    // FindAll returns a new filtered list, so positions in it differ from desk
                    // positions. UpdateScrollViewSlots therefore looks Repair items up in the full
                    // interactor desk.
                    UpdateScrollViewSlots(interactor.NegotiableDesk.FindAll(item => item != null && item.AttritionData != null && !item.AttritionData.IsBroken && item.AttritionData.CurrentDurability < item.AttritionData.Durability));
                    break;
            }

            if (isCatalogActive)
            {
                UpdateCatalogItem();
            }
        }

        /// <summary>
        /// Writes mon with the "#,###0" format: 1234567 shows with the current culture's group
        /// separators, and 0 shows as "0".
        /// </summary>
        public void UpdateShopkeeperAndInteractorMoney(string buttonSpriteName, int mon)
        {
            shopkeeperBust.spriteName = buttonSpriteName;
            playerMon.text = mon.ToString("#,###0");
        }
        
        /// <summary>
        /// Shows one slot per distinct item id in the current category, keeping the first
        /// occurrence of each id. For example, a desk of [sword A, sword A, bow B] gives two slots,
        /// pointing at desk indexes 0 and 2. Each slot is tagged with a reference index into the
        /// desk that catalogItemIndex and the price arrays use, and it is highlighted when that
        /// index is the current selection. Slots past the distinct count are hidden, including
        /// every slot when items is null.
        /// </summary>
        private void UpdateScrollViewSlots(List<Item> items)
        {
            Dictionary<string, Item> distinctItems = new Dictionary<string, Item>();

            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] != null && !distinctItems.ContainsKey(items[i].ItemData.Id) && ItemsManager.Instance.GetCategorieData(currentCategorie).SubTypes.Contains(items[i].ItemData.Subtype))
                    {
                        distinctItems.Add(items[i].ItemData.Id, items[i]);
                    }
                }

                int itemsAdded = 0;
                foreach (KeyValuePair<string, Item> distinctItem in distinctItems)
                {
                    int referenceIndex;
                    if (currentState == ShopState.Repair)
                    {
                        // In Repair, items is a filtered copy, so its positions are translated
                        // back to the full interactor desk. catalogItemIndex and repairItemsPrices
                        // are indexed by that desk.
                        referenceIndex = interactor.NegotiableDesk.FindIndex(item => item == distinctItem.Value);
                    }
                    else
                    {
                        // FindIndex compares by reference, so it returns the position of the very
                        // item kept for this id, which is its first occurrence.
                        referenceIndex = items.FindIndex(item => item == distinctItem.Value);
                    }

                    itemSlots[itemsAdded].gameObject.SetActive(true);
                    itemSlots[itemsAdded].UpdateSlot(distinctItem.Value, catalogItemIndex == referenceIndex);
                    itemSlots[itemsAdded].SetSlot(referenceIndex);
                    itemsAdded++;
                }
            }

            for (int i = distinctItems.Count; i < itemSlots.Length; i++)
            {
                itemSlots[i].gameObject.SetActive(false);
            }
        }

        private void SetFiltersActive(bool value)
        {
            filterPanel.SetActive(value);
        }

        /// <summary>
        /// The flag is set before UpdateFilters so the open state is in place when the buttons
        /// redraw.
        /// </summary>
        private void OpenFilters()
        {
            isFiltersOpen = true;
            filterOpenContainer.SetActive(true);
            UpdateFilters();
        }

        private void CloseFilters()
        {
            isFiltersOpen = false;
            UpdateFilters();
            filterOpenContainer.SetActive(false);
        }

        public void OnFilterOutsideClick()
        {
            CloseFilters();
        }

        /// <summary>
        /// Toggles the category menu. A tap outside it goes through OnFilterOutsideClick and always
        /// closes it.
        /// </summary>
        public void OnFilterMenuClick()
        {
            if (!isFiltersOpen)
            {
                OpenFilters();
            }
            else
            {
                CloseFilters();
            }
        }

        /// <summary>
        /// Selects the first desk item of the new category, or -1 when the category has none. In
        /// that case the catalog is hidden before UpdateShop, so UpdateCatalogItem is not called
        /// with -1. In Sell and Repair, UpdateShop makes the same check again and may reopen the
        /// catalog. The list is scrolled back to the top and the menu closed afterwards.
        /// </summary>
        public void OnFilterClick(ItemsManager.ItemCategorieEnum categorie)
        {
            currentCategorie = categorie;
            catalogItemIndex = CategorieFristItemIndex(categorie);
            if (catalogItemIndex == -1)
            {
                SetCatalogActive(false);
            }
            UpdateShop();
            itemsScrollView.ResetPosition();
            CloseFilters();
        }

        /// <summary>
        /// Does nothing until SetShopkeeperType has supplied categories. The menu button shows the
        /// current category's sprite. The open menu background grows by 70 per category plus 50, so
        /// 4 categories give a height of 330. Buttons beyond the category count are hidden.
        /// </summary>
        private void UpdateFilters()
        {
            if (shopkeeperItemsCategoriesData != null)
            {
                filterMenuButtonSprite.spriteName = ItemsManager.Instance.GetCategorieData(currentCategorie).SpriteName;

                filterOpenBacground.height = 70 * shopkeeperItemsCategoriesData.Categories.Length + 50;

                for (int i = 0; i < shopkeeperItemsCategoriesData.Categories.Length; i++)
                {
                    filterOpenButtons[i].gameObject.SetActive(true);
                    filterOpenButtons[i].UpdateFilterCategorie(ItemsManager.Instance.GetCategorieData(shopkeeperItemsCategoriesData.Categories[i]).SpriteName, shopkeeperItemsCategoriesData.Categories[i]);
                }

                for (int i = shopkeeperItemsCategoriesData.Categories.Length; i < filterOpenButtons.Length; i++)
                {
                    filterOpenButtons[i].gameObject.SetActive(false);
                }
            }
        }

        private void SetShowcaseActive(bool value)
        {
            isShowcaseActive = value;
            showcaseContainer.SetActive(value);
        }

        /// <summary>
        /// Fills the showcase with at most three distinct items of the current category from the
        /// shopkeeper's desk, in desk order. The count test sits inside the add condition, so a
        /// fourth id is skipped. Each slot shows the shopkeeper price at the item's desk index and
        /// keeps that index, which OnShowcaseItemTaped later receives. Unlike the list, this method
        /// reads the desk without a null check on the list.
        /// </summary>
        private void UpdateShowCaseSlots()
        {
            List<Item> items = shopkeeper.NegotiableDesk;
            Dictionary<string, Item> distinctItems = new Dictionary<string, Item>();

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && !distinctItems.ContainsKey(items[i].ItemData.Id) && ItemsManager.Instance.GetCategorieData(currentCategorie).SubTypes.Contains(items[i].ItemData.Subtype) && distinctItems.Count < 3)
                {
                    distinctItems.Add(items[i].ItemData.Id, items[i]);
                }
            }

            int itemsAdded = 0;
            foreach (KeyValuePair<string, Item> distinctItem in distinctItems)
            {
                int referenceIndex = items.FindIndex(item => item == distinctItem.Value);

                showcaseItemSlots[itemsAdded].gameObject.SetActive(true);
                showcaseItemSlots[itemsAdded].UpdateSlot(distinctItem.Value, shopkeeperItemsPrices[referenceIndex]);
                showcaseItemSlots[itemsAdded].SetSlot(referenceIndex);
                itemsAdded++;
            }

            for (int i = distinctItems.Count; i < showcaseItemSlots.Length; i++)
            {
                showcaseItemSlots[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The close button turns into a return button only while the catalog is open in Buy or
        /// InApp. OnCloseButtonClick then returns to the list instead of closing the window. In
        /// Sell, Repair and Upgrade it always stays a close button.
        /// </summary>
        private void SetCatalogActive(bool value)
        {
            isCatalogActive = value;
            catalogContainer.SetActive(value);

            if (value && (currentState == ShopState.InApp || currentState == ShopState.Buy))
            {
                closeButtonSprite.spriteName = returnSpriteName;
            }
            else
            {
                closeButtonSprite.spriteName = closeSpriteName;
            }
        }

        /// <summary>
        /// Chooses the desk and price array for the state: the shopkeeper's desk in Buy, the
        /// interactor's desk in Sell and Repair. It starts the coroutine that fills the panel.
        /// Durability is shown only for the interactor's items. The action label is set at once,
        /// while the rest of the panel fills at the end of the frame.
        /// </summary>
        private void UpdateCatalogItem()
        {
            switch (currentState)
            {
                case ShopState.Buy:
                    StartCoroutine(CoroutineSetCatalogItem(shopkeeper.NegotiableDesk[catalogItemIndex], shopkeeperItemsPrices[catalogItemIndex], false));
                    actionButtonLabel.text = "Buy";
                    break;
                
                case ShopState.Sell:
                    StartCoroutine(CoroutineSetCatalogItem(interactor.NegotiableDesk[catalogItemIndex], interactorItemsPrices[catalogItemIndex], true));
                    actionButtonLabel.text = "Sell";
                    break;
                
                case ShopState.Repair:
                    StartCoroutine(CoroutineSetCatalogItem(interactor.NegotiableDesk[catalogItemIndex], repairItemsPrices[catalogItemIndex], true));
                    actionButtonLabel.text = "Repair";
                    break;
            }
        }

        /// <summary>
        /// Waits until the end of the frame, then fills the catalog panel from the item. A null
        /// item clears the panel instead and unloads its texture. Price and the mon icon come from
        /// the price argument. The stat panel chosen depends on item type. After one more frame,
        /// Resources.UnloadUnusedAssets frees textures that are no longer referenced, such as the
        /// one just replaced.
        /// </summary>
        private System.Collections.IEnumerator CoroutineSetCatalogItem(Item item, int price, bool showDurability)
        {
            yield return new WaitForEndOfFrame();
            
            if (item != null)
            {
                itemName.text = item.ItemData.Name;
                itemTexture.mainTexture = ItemsManager.GetItemResourcesTexture(item);
                
                frameSprite.gameObject.SetActive(true);
                frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
                
                itemPrice.text = price.ToString("#,###0");
                itemPriceMon.SetActive(true);
                itemDescription.text = item.ItemData.Description;
                itemInAppDescription.gameObject.SetActive(false);

                if (item.ItemData.HasAttrition && showDurability)
                {
                    itemDurabilityBar.gameObject.SetActive(true);
                    // Filled fraction of the bar: for example, a current durability of 30 and a
                    // maximum of 120 give 0.25.
                    itemDurabilityBar.value = item.AttritionData.CurrentDurability / item.AttritionData.Durability;

                    // The bar uses the below-break-point colour when the durability fraction is
                    // under BreakPoint. For example, a fraction of 0.25 against a BreakPoint of
                    // 0.3 picks the below colour.
                    if ((item.AttritionData.CurrentDurability / item.AttritionData.Durability) < item.AttritionData.BreakPoint)
                    {
                        itemDurabilityBarForeground.color = PlayerSheetManager.DURABILITY_BELOW_BREAK_POINT_COLOR;
                    }
                    else
                    {
                        itemDurabilityBarForeground.color = PlayerSheetManager.DURABILITY_ABOVE_BREAK_POINT_COLOR;
                    }
                    
                    itemDurabilityOrQuantityLabel.gameObject.SetActive(true);
                    // Shows whole numbers only: 30.7 of 120 reads "30/120".
                    itemDurabilityOrQuantityLabel.text = (int)item.AttritionData.CurrentDurability + "/" + (int)item.AttritionData.Durability;
                }
                else
                {
                    itemDurabilityBar.gameObject.SetActive(false);
                    itemDurabilityOrQuantityLabel.gameObject.SetActive(false);
                }

                // The quantity replaces the durability text in the same label for stacks larger
                // than one. The label's visibility stays as the durability branch left it.
                if (item.ItemData.UseQuantity)
                {
                    if (item.ItemData.Quantity > 1)
                    {
                        itemDurabilityOrQuantityLabel.text = item.ItemData.Quantity.ToString();
                    }
                }

                switch (item.ItemData.Type)
                {
                    case ItemData.TypeEnum.Weapon:
                        weaponContainer.SetActive(true);
                        helmAndArmorContainer.SetActive(false);
                        generalContainer.SetActive(false);

                        // Range is shown as floor(sqrt(Range) * 4): a range of 9 shows 12. Damage
                        // and defense are floored after multiplying by 5, so 2.3 shows 11. Speed
                        // is ceiled after multiplying by 5, so 1.1 shows 6. Critical is ceiled
                        // after multiplying by 3, so 0.5 shows 2.
                        float weaponRangeValue = Mathf.Floor(Mathf.Sqrt(item.WeaponData.Range) * RANGER_MULTIPLIER);
                        float weaponDamageValue = Mathf.Floor(item.WeaponData.Damage * DAMEGE_MULTIPLIER);
                        float weaponSpeedValue = Mathf.Ceil(item.WeaponData.Speed * SPEED_MULTIPLIER);
                        float weaponDefenseValue = Mathf.Floor(item.WeaponData.Defense * DEFENSE_MULTIPLIER);
                        float weaponCriticalValue = Mathf.Ceil(item.WeaponData.Critical * CRITICAL_MULTIPLIER);

                        weaponRangeLabel.text = weaponRangeValue.ToString();
                        weaponDamageLabel.text = weaponDamageValue.ToString();
                        weaponSpeedLabel.text = weaponSpeedValue.ToString();
                        weaponDefenseLabel.text = weaponDefenseValue.ToString();
                        weaponCriticalLabel.text = weaponCriticalValue.ToString();
                        weaponDurabilityLabel.text = item.AttritionData.Durability.ToString();
                        break;

                    case ItemData.TypeEnum.Armor:
                    case ItemData.TypeEnum.Helm:
                        // Armor stats are shown only for an effect with the id "Armor". Any other
                        // helm or armor gets no stat panel.
                        if (item.ItemData.HasEffect && item.EffectData.EffectId == "Armor")
                        {
                            helmAndArmorContainer.SetActive(true);
                            weaponContainer.SetActive(false);
                            generalContainer.SetActive(false);

                            // The effect arguments are parsed with the invariant culture, so
                            // "1.35" parses the same on every device locale, and a non-numeric
                            // argument throws. Protection is ceil((Arg0 - 1) * 10): 1.35 shows 4.
                            // Encumbrance is (Arg1 - 1) / -0.05: 0.5 shows about 10. Deflection is
                            // floor(Arg2 / 2): 7 shows 3.
                            float helmAndArmorProtectionValue = Mathf.CeilToInt((float.Parse(item.EffectData.Arg0, CultureInfo.InvariantCulture) - PROTECTION_SUBSTRACTION) * PROTECTION_MULTIPLIER);
                            float helmAndArmorEncumbranceValue = (float.Parse(item.EffectData.Arg1, CultureInfo.InvariantCulture) - ENCUMBRANCE_SUBSTRACTION) / -ENCUMBRANCE_DIVIDER;
                            float helmAndArmorDeflectionValue = Mathf.FloorToInt(float.Parse(item.EffectData.Arg2, CultureInfo.InvariantCulture) / DEFLECTION_DIVISOR);

                            helmAndArmorProtectionLabel.text = helmAndArmorProtectionValue.ToString();
                            helmAndArmorEncumbranceLabel.text = helmAndArmorEncumbranceValue.ToString();
                            helmAndArmorDeflectionLabel.text = helmAndArmorDeflectionValue.ToString();
                            helmAndArmorDurabilityLabel.text = item.AttritionData.Durability.ToString();
                        }
                        else
                        {
                            weaponContainer.SetActive(false);
                            helmAndArmorContainer.SetActive(false);
                            generalContainer.SetActive(false);
                        }
                        break;
                    
                    // Any other type shows the effect description panel when it has an effect, and
                    // no stat panel otherwise.
                    default:
                        if (item.ItemData.HasEffect)
                        {
                            generalContainer.SetActive(true);
                            weaponContainer.SetActive(false);
                            helmAndArmorContainer.SetActive(false);

                            generalEffectDescriptionLabel.text = item.EffectData.EffectDescription;
                        }
                        else
                        {
                            weaponContainer.SetActive(false);
                            helmAndArmorContainer.SetActive(false);
                            generalContainer.SetActive(false);
                        }
                        break;
                }
            }
            else
            {
                // Unloads the texture still on display, since no item is shown.
                if(itemTexture.mainTexture != null)
                {
                    Resources.UnloadAsset(itemTexture.mainTexture);
                }
                frameSprite.gameObject.SetActive(false);
                weaponContainer.SetActive(false);
                helmAndArmorContainer.SetActive(false);
                generalContainer.SetActive(false);
                itemDurabilityBar.gameObject.SetActive(false);
            }
            // Waits another frame before the sweep, so the texture that was just swapped out is no
            // longer in use.
            yield return new WaitForEndOfFrame();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// While a catalog entry is open in Buy or InApp, re-entering the same state returns to the
        /// showcase or the in-app list. Otherwise the close is handed to outside code.
        /// </summary>
        public void OnCloseButtonClick()
        {
            if (isCatalogActive && (currentState == ShopState.Buy || currentState == ShopState.InApp))
            {
                SetShopState(currentState);
            }
            else
            {
                if (OnShopWindowCloseButtonClick != null)
                {
                    OnShopWindowCloseButtonClick();
                }
            }
        }

        /// <summary>
        /// The slot value is the desk index a list slot was tagged with in UpdateScrollViewSlots.
        /// The catalog is turned on before UpdateShop, so UpdateShop goes on to fill it for this
        /// index.
        /// </summary>
        public void OnCatalogItemTaped(int slot)
        {
            SetShowcaseActive(false);
            SetCatalogActive(true);
            catalogItemIndex = slot;
            UpdateShop();
        }

        /// <summary>
        /// Same flow as OnCatalogItemTaped. The slot value is the shopkeeper desk index stored by
        /// UpdateShowCaseSlots.
        /// </summary>
        public void OnShowcaseItemTaped(int slot)
        {
            SetShowcaseActive(false);
            SetCatalogActive(true);
            catalogItemIndex = slot;
            UpdateShop();
        }

        public void OnInAppItemTaped(string itemId)
        {
            if (OnOutsideInAppItemClick != null)
            {
                OnOutsideInAppItemClick(itemId);
            }
        }

        /// <summary>
        /// Forwards the current desk index to the handler for the state. InApp sends no index,
        /// because the outside code tracks the chosen product. Upgrade does nothing here.
        /// </summary>
        public void OnActionButtonClick()
        {
            switch (currentState)
            {
                case ShopState.Buy:
                    if (OnBuyButtonClick != null)
                    {
                        OnBuyButtonClick(catalogItemIndex);
                    }
                    break;

                case ShopState.Sell:
                    if (OnSellButtonClick != null)
                    {
                        OnSellButtonClick(catalogItemIndex);
                    }
                    break;
                
                case ShopState.Repair:
                    if (OnRepairButtonClick != null)
                    {
                        OnRepairButtonClick(catalogItemIndex);
                    }
                    break;
                
                case ShopState.InApp:
                    if (OnInAppBuyButtonClick != null)
                    {
                        OnInAppBuyButtonClick();
                    }
                    break;
            }
        }

        /// <summary>
        /// The menu buttons all switch state first, then redraw. Buy and Sell need the redraw to
        /// fill their lists.
        /// </summary>
        public void OnBuyMenuButtonClick()
        {
            SetShopState(ShopState.Buy);
            UpdateShop();
        }

        /// <summary>
        /// Outside code is told only after the window has switched to InApp, so it can fill the
        /// in-app list into panels that are already visible.
        /// </summary>
        public void OnResourcesMenuButtonClick()
        {
            SetShopState(ShopState.InApp);
            UpdateShop();
                
            if (OnOutsideInAppMenuButtonClick != null)
            {
                OnOutsideInAppMenuButtonClick();
            }
        }
        
        /// <summary>
        /// After switching, outside code is told so it can call ConfigureUpgrade, SetUpgradeItems
        /// and the Yes button toggles.
        /// </summary>
        public void OnUpgradeMenuButtonClick()
        {
            SetShopState(ShopState.Upgrade);
            UpdateShop();

            if (OnOutsideUpgradeMenuButtonClick != null)
            {
                OnOutsideUpgradeMenuButtonClick();
            }
        }

        public void OnSellMenuButtonClick()
        {
            SetShopState(ShopState.Sell);
            UpdateShop();
        }

        public void OnRepairMenuButtonClick()
        {
            SetShopState(ShopState.Repair);
            UpdateShop();
        }

        /// <summary>
        /// Shows the quantity popup and passes the figures to it. Its buy and cancel buttons come
        /// back through the two forwarding methods below.
        /// </summary>
        public void ShowQuantityPopUp(int quantity, int price, int buyerMoney, bool isPlayer)
        {
            quantityPopUp.gameObject.SetActive(true);
            quantityPopUp.SetShopQuantitySetup(quantity, price, buyerMoney, isPlayer);
        }

        public void CloseQuantityPopUp()
        {
            quantityPopUp.gameObject.SetActive(false);
        }

        public void OnQuantityPopUpBuyButtonClicked(int quantity)
        {
            if (OnQuantityPopUpBuyButtonClick != null)
            {
                OnQuantityPopUpBuyButtonClick(quantity);
            }
        }

        public void OnQuantityPopUpCancelClicked()
        {
            if (OnQuantityPopUpCancelButtonClick != null)
            {
                OnQuantityPopUpCancelButtonClick();
            }
        }
        
        /// <summary>
        /// Returns the desk index of the first item in the given category for the current state, or
        /// -1 when there is none. It always returns -1 in InApp and Upgrade. Buy searches the
        /// shopkeeper's desk, and Sell the interactor's. Repair also requires attrition data, not
        /// broken and below full durability, matching the Repair list in UpdateShop, so the index
        /// found is one of the listed items.
        /// </summary>
        private int CategorieFristItemIndex(ItemsManager.ItemCategorieEnum categorie)
        {
            int index = -1;

            switch (currentState)
            {
                case ShopState.Buy:
                    index = shopkeeper.NegotiableDesk.FindIndex(item => item != null && ItemsManager.Instance.GetCategorieData(categorie).SubTypes.Contains(item.ItemData.Subtype));
                    break;
            
                case ShopState.Sell:
                    index = interactor.NegotiableDesk.FindIndex(item => item != null && ItemsManager.Instance.GetCategorieData(categorie).SubTypes.Contains(item.ItemData.Subtype));
                    break;

                case ShopState.Repair:
                    index = interactor.NegotiableDesk.FindIndex(item => item != null && item.AttritionData != null && !item.AttritionData.IsBroken && ItemsManager.Instance.GetCategorieData(categorie).SubTypes.Contains(item.ItemData.Subtype) && item.AttritionData.CurrentDurability < item.AttritionData.Durability);
                    break;
            }

            return index;
        }

        public void SetBuyButtonActive(bool active)
        {
            buyButtonContainer.SetActive(active);
        }

        public void SetInAppButtonActive(bool active)
        {
            inAppButtonContainer.SetActive(active);
        }
        
        public void SetUpgradeButtonActive(bool active)
        {
            upgradeButtonContainer.SetActive(active);
        }
        
        public void SetSellButtonActive(bool active)
        {
            sellButtonConatiner.SetActive(active);
        }
        
        public void SetRepairButtonActive(bool active)
        {
            repairButtonContainer.SetActive(active);
        }

        #region Upgrade
        
        public void SetUpgradeActive(bool value)
        {
            upgradeContainer.SetActive(value);
        }

        /// <summary>
        /// Fills the upgrade dialog and the three cost amounts (mon, koku and the upgrade item)
        /// from the level data. The caller decides whether each requirement is met, and each check
        /// mark shows that result.
        /// </summary>
        public void ConfigureUpgrade(VendorsManager.VendorLevelData vendorLevelData, string vendorUpgradeItemName, bool hasMonQuantity, bool hasKokuQuantity, bool hasUpgradeItemQuantity)
        {
            upgradeDialog.text = vendorLevelData.Dialog;
            monQuantity.text = vendorLevelData.Price.ToString();
            kokuQuantity.text = vendorLevelData.Koku.ToString();
            scrollQuantity.text = vendorLevelData.Item.ToString();
            scrollName.text = vendorUpgradeItemName;
            monCheck.SetActive(hasMonQuantity);
            kokuCheck.SetActive(hasKokuQuantity);
            scrollCheck.SetActive(hasUpgradeItemQuantity);
        }

        /// <summary>
        /// Shows distinct items of the current category, first occurrence per id, up to the number
        /// of upgrade slots. Each slot is given a price of 0, and slots beyond the count are
        /// hidden.
        /// </summary>
        public void SetUpgradeItems(List<Item> items)
        {
            Dictionary<string, Item> distinctItems = new Dictionary<string, Item>();

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && !distinctItems.ContainsKey(items[i].ItemData.Id) && ItemsManager.Instance.GetCategorieData(currentCategorie).SubTypes.Contains(items[i].ItemData.Subtype) && distinctItems.Count < upgradeItems.Length)
                {
                    distinctItems.Add(items[i].ItemData.Id, items[i]);
                }
            }

            int slotCounter = 0;

            foreach (KeyValuePair<string, Item> distinctItem in distinctItems)
            {
                upgradeItems[slotCounter].gameObject.SetActive(true);
                upgradeItems[slotCounter].UpdateSlot(distinctItem.Value, 0);
                slotCounter++;
            }

            for (int i = distinctItems.Count; i < upgradeItems.Length; i++)
            {
                upgradeItems[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turning off the UIButton component stops clicks. The greyed colours show that state.
        /// </summary>
        public void DisableUpgradeYesButton()
        {
            upgradeYesButton.enabled = false;
            upgradeYesButtonSprite.color = upgradeYesButtonDisableColor;
            upgradeYesButtonLabel.color = upgradeYesButtonDisableColor;
        }

        /// <summary>
        /// Restores the colours captured in Initialize. The label has its own colour, separate from
        /// the sprite's.
        /// </summary>
        public void EnableUpgradeYesButton()
        {
            upgradeYesButton.enabled = true;
            upgradeYesButtonSprite.color = upgradeYesButtonEnableColor;
            upgradeYesButtonLabel.color = upgradeYesButtonLabelEnableColor;
        }

        public void OnUpgradeYesButtonClick()
        {
            if (OnOutsideUpgradeYesButtonClick != null)
            {
                OnOutsideUpgradeYesButtonClick();
            }
        }

        public void OnUpgradeNoButtonClick()
        {
            if (OnOutsideUpgradeNoButtonClick != null)
            {
                OnOutsideUpgradeNoButtonClick();
            }
        }

        public void OnUpgradeItemClick(int itemIndex)
        {
            if (OnOutsideUpgradeItemClick != null)
            {
                OnOutsideUpgradeItemClick(itemIndex);
            }
        }

        #endregion

        #region InApp

        private void SetInAppActive(bool value)
        {
            inAppContainer.SetActive(value);
        }

        private void SetInAppScrollViewActive(bool value)
        {
            inAppScrollViewPanel.gameObject.SetActive(value);
        }

        private void SetInAppCatalogBundleItemsActive(bool value)
        {
            inAppCatalogBundleItemsContainer.SetActive(value);
        }

        #endregion

        #region Input Blocker

        public void SetActiveShopInputsBlock(bool value)
        {
            inputBlocker.SetActive(value);
        }

        #endregion

        #region IAP In game
        
        /// <summary>
        /// Opens the catalog panel for an in-app product, hiding the in-app list so the close
        /// button returns to it. For a bundle, the product data is kept for the bundle tile, the
        /// previous bundle's item objects are destroyed, and the new items are taken over and
        /// listed with the bundle tile selected. This method destroys those objects when the next
        /// bundle is shown, so the items passed in should not be reused elsewhere.
        /// </summary>
        public void PopulateInAppCatalog(string productName, string textureName, string flavor, string description, string price, bool isBundle, Item[] items)
        {
            SetInAppScrollViewActive(false);
            SetCatalogActive(true);
            SetInAppCatalogBundleItemsActive(isBundle);
            StartCoroutine(CoroutineSetInAppCatalogProduct(productName, textureName, flavor, description, price));
            // The action label is set directly, because the in-app product coroutine does not set
            // it.
            actionButtonLabel.text = "Buy";
            itemDurabilityOrQuantityLabel.gameObject.SetActive(false);

            if (isBundle)
            {
                inAppBundleData = new InAppBundleData(productName, textureName, flavor, description, price);
                if (inAppBundleItems != null)
                {
                    foreach (Item inAppBundleItem in inAppBundleItems)
                    {
                        Destroy(inAppBundleItem.gameObject);
                    }
                }
                this.inAppBundleItems = items;
                isInAppCatalogBundleSelected = true;
                PopulateInAppCatalogBundle();
                PopulateInAppCatalogItems(inAppBundleItems);
            }
        }

        /// <summary>
        /// Fills the catalog panel with product texts instead of item data. The price is the text
        /// passed in, so the mon icon is hidden. The flavor goes to the main description and the
        /// description to the in-app label. The previous texture is unloaded only when it differs
        /// from the new one, so the texture just assigned is never unloaded.
        /// </summary>
        private System.Collections.IEnumerator CoroutineSetInAppCatalogProduct(string productName, string textureName, string flavor, string description, string price)
        {
            yield return new WaitForEndOfFrame();
            
            itemName.text = productName;
            Texture unloadTexture = itemTexture.mainTexture;
            itemTexture.mainTexture = ItemsManager.GetInAppTexture(textureName);
                
            if (unloadTexture != null && unloadTexture != itemTexture.mainTexture)
            {
                Resources.UnloadAsset(unloadTexture);
            }
                
            frameSprite.gameObject.SetActive(false);
                
            itemPrice.text = price;
            itemPriceMon.SetActive(false);
            
            itemDescription.text = flavor;
            itemInAppDescription.gameObject.SetActive(true);
            itemInAppDescription.text = description;

            weaponContainer.SetActive(false);
            helmAndArmorContainer.SetActive(false);
            generalContainer.SetActive(false);
        }

        /// <summary>
        /// Shows one item of a bundle using the same layout as CoroutineSetCatalogItem, with a few
        /// differences. The price is the bundle's price text with no mon icon, and the previous
        /// texture is unloaded at once when it differs. It ends without the end-of-frame
        /// Resources.UnloadUnusedAssets sweep.
        /// </summary>
        private System.Collections.IEnumerator CoroutineSetInAppCatalogItem(Item item, string price, bool showDurability)
        {
            yield return new WaitForEndOfFrame();
            
            if (item != null)
            {
                actionButtonLabel.text = "Buy";

                itemName.text = item.ItemData.Name;
                
                Texture unloadTexture = itemTexture.mainTexture;
                itemTexture.mainTexture = ItemsManager.GetItemResourcesTexture(item);
                    
                if (unloadTexture != null && unloadTexture != itemTexture.mainTexture)
                {
                    Resources.UnloadAsset(unloadTexture);
                }
                
                frameSprite.gameObject.SetActive(true);
                frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
                
                itemPrice.text = price;
                itemPriceMon.SetActive(false);
                itemDescription.text = item.ItemData.Description;
                itemInAppDescription.gameObject.SetActive(false);

                if (item.ItemData.HasAttrition && showDurability)
                {
                    itemDurabilityBar.gameObject.SetActive(true);
                    itemDurabilityBar.value = item.AttritionData.CurrentDurability / item.AttritionData.Durability;

                    if ((item.AttritionData.CurrentDurability / item.AttritionData.Durability) < item.AttritionData.BreakPoint)
                    {
                        itemDurabilityBarForeground.color = PlayerSheetManager.DURABILITY_BELOW_BREAK_POINT_COLOR;
                    }
                    else
                    {
                        itemDurabilityBarForeground.color = PlayerSheetManager.DURABILITY_ABOVE_BREAK_POINT_COLOR;
                    }
                    
                    itemDurabilityOrQuantityLabel.gameObject.SetActive(true);
                    itemDurabilityOrQuantityLabel.text = (int)item.AttritionData.CurrentDurability + "/" + (int)item.AttritionData.Durability;
                }
                else
                {
                    itemDurabilityBar.gameObject.SetActive(false);
                    itemDurabilityOrQuantityLabel.gameObject.SetActive(false);
                }

                if (item.ItemData.UseQuantity)
                {
                    if (item.ItemData.Quantity > 1)
                    {
                        itemDurabilityOrQuantityLabel.text = item.ItemData.Quantity.ToString();
                    }
                }

                switch (item.ItemData.Type)
                {
                    case ItemData.TypeEnum.Weapon:
                        weaponContainer.SetActive(true);
                        helmAndArmorContainer.SetActive(false);
                        generalContainer.SetActive(false);

                        float weaponRangeValue = Mathf.Floor(Mathf.Sqrt(item.WeaponData.Range) * RANGER_MULTIPLIER);
                        float weaponDamageValue = Mathf.Floor(item.WeaponData.Damage * DAMEGE_MULTIPLIER);
                        float weaponSpeedValue = Mathf.Ceil(item.WeaponData.Speed * SPEED_MULTIPLIER);
                        float weaponDefenseValue = Mathf.Floor(item.WeaponData.Defense * DEFENSE_MULTIPLIER);
                        float weaponCriticalValue = Mathf.Ceil(item.WeaponData.Critical * CRITICAL_MULTIPLIER);

                        weaponRangeLabel.text = weaponRangeValue.ToString();
                        weaponDamageLabel.text = weaponDamageValue.ToString();
                        weaponSpeedLabel.text = weaponSpeedValue.ToString();
                        weaponDefenseLabel.text = weaponDefenseValue.ToString();
                        weaponCriticalLabel.text = weaponCriticalValue.ToString();
                        weaponDurabilityLabel.text = item.AttritionData.Durability.ToString();
                        break;

                    case ItemData.TypeEnum.Armor:
                    case ItemData.TypeEnum.Helm:
                        if (item.ItemData.HasEffect && item.EffectData.EffectId == "Armor")
                        {
                            helmAndArmorContainer.SetActive(true);
                            weaponContainer.SetActive(false);
                            generalContainer.SetActive(false);

                            // Same display scaling as the shop catalog: an Arg0 of 1.35 gives a
                            // protection of 4, and an Arg2 of 7 gives a deflection of 3.
                            float helmAndArmorProtectionValue = Mathf.CeilToInt((float.Parse(item.EffectData.Arg0, CultureInfo.InvariantCulture) - PROTECTION_SUBSTRACTION) * PROTECTION_MULTIPLIER);
                            float helmAndArmorEncumbranceValue = (float.Parse(item.EffectData.Arg1, CultureInfo.InvariantCulture) - ENCUMBRANCE_SUBSTRACTION) / -ENCUMBRANCE_DIVIDER;
                            float helmAndArmorDeflectionValue = Mathf.FloorToInt(float.Parse(item.EffectData.Arg2, CultureInfo.InvariantCulture) / DEFLECTION_DIVISOR);

                            helmAndArmorProtectionLabel.text = helmAndArmorProtectionValue.ToString();
                            helmAndArmorEncumbranceLabel.text = helmAndArmorEncumbranceValue.ToString();
                            helmAndArmorDeflectionLabel.text = helmAndArmorDeflectionValue.ToString();
                            helmAndArmorDurabilityLabel.text = item.AttritionData.Durability.ToString();
                        }
                        break;
                    
                    default:
                        weaponContainer.SetActive(false);
                        helmAndArmorContainer.SetActive(false);
                        if (item.ItemData.HasEffect)
                        {
                            generalContainer.SetActive(true);
                            generalEffectDescriptionLabel.text = item.EffectData.EffectDescription;
                        }
                        else
                        {
                            generalContainer.SetActive(false);
                        }
                        break;
                }
            }
            else
            {
                if(itemTexture.mainTexture != null)
                {
                    Resources.UnloadAsset(itemTexture.mainTexture);
                }
                frameSprite.gameObject.SetActive(false);
                weaponContainer.SetActive(false);
                helmAndArmorContainer.SetActive(false);
                generalContainer.SetActive(false);
                itemDurabilityBar.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Needs inAppBundleData, which PopulateInAppCatalog sets when a bundle is chosen.
        /// </summary>
        private void PopulateInAppCatalogBundle()
        {
            inAppCatalogBundle.UpdateBundleSlot(inAppBundleData.textureName, isInAppCatalogBundleSelected);
        }

        /// <summary>
        /// Lists each item id of the bundle once and records, in inAppBundleItemsIndex, the array
        /// position of its first occurrence. For example, ids [A, A, B] give two slots and the
        /// index list [0, 2]. A slot is highlighted only while the bundle is not selected and its
        /// position equals currentInAppCatalogItemIndex. The array must hold no null entries, and
        /// there must be no more distinct ids than item slots.
        /// </summary>
        private void PopulateInAppCatalogItems(Item[] items)
        {
            Dictionary<string, Item> distinctItems = new Dictionary<string, Item>();
            inAppBundleItemsIndex = new List<int>();

            for (int i = 0; i < items.Length; i++)
            {
                if (!distinctItems.ContainsKey(items[i].ItemData.Id))
                {
                    distinctItems.Add(items[i].ItemData.Id, items[i]);
                    inAppBundleItemsIndex.Add(i);
                }
            }

            int slotCounter = 0;

            foreach (KeyValuePair<string, Item> distinctItem in distinctItems)
            {
                inAppCatalogItemSlots[slotCounter].gameObject.SetActive(true);
                inAppCatalogItemSlots[slotCounter].UpdateItemSlot(distinctItem.Value, !isInAppCatalogBundleSelected && currentInAppCatalogItemIndex == slotCounter);
                slotCounter++;
            }

            for (int i = distinctItems.Count; i < inAppCatalogItemSlots.Length; i++)
            {
                inAppCatalogItemSlots[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reselects the bundle: it redisplays the stored product data and redraws the tiles so the
        /// bundle is highlighted and no item is.
        /// </summary>
        public void OnInAppCatalogBundleClick()
        {
            isInAppCatalogBundleSelected = true;
            StartCoroutine(CoroutineSetInAppCatalogProduct(inAppBundleData.productName, inAppBundleData.textureName, inAppBundleData.flavor, inAppBundleData.description, inAppBundleData.price));
            PopulateInAppCatalogBundle();
            PopulateInAppCatalogItems(inAppBundleItems);
        }

        /// <summary>
        /// The index is a slot position, mapped through inAppBundleItemsIndex to the bundle array.
        /// For example, slot 1 of [A, A, B] shows the item at position 2. The item is shown with
        /// the bundle's price text and no durability, then the tiles are redrawn so this slot is
        /// highlighted.
        /// </summary>
        public void OnInAppCatalogItemClick(int index)
        {
            currentInAppCatalogItemIndex = index;
            isInAppCatalogBundleSelected = false;
            StartCoroutine(CoroutineSetInAppCatalogItem(inAppBundleItems[inAppBundleItemsIndex[currentInAppCatalogItemIndex]], inAppBundleData.price, false));
            PopulateInAppCatalogBundle();
            PopulateInAppCatalogItems(inAppBundleItems);
        }

        #endregion

        public void SetInAppStorageNotificationActive(bool value)
        {
            iapStorageNotification.SetActive(value);
        }

        /// <summary>
        /// Forwards the confirmation. Hiding the notification is left to outside code through
        /// SetInAppStorageNotificationActive.
        /// </summary>
        public void OnInAppStorageNotificationOkClick()
        {
            if (OnInAppNotificationConfirm != null)
            {
                OnInAppNotificationConfirm();
            }
        }
    }
}
