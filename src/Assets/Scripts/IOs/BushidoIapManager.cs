/*
 * Runs in-app purchases through Unity Purchasing. Start registers every id in
 * BushidoIapItemIds.IdList as a consumable, and the store fills whichever window is open with the
 * products it reports as available: either a UIShopWindow passed in or a UIStoreWindow this
 * manager opens itself. A purchase starts with InitiatePurchase, and ProcessPurchase grants mon
 * and items to the live PlayerComponent or, without one, to CachedPersistenceController, then
 * saves and raises OnStoreProductAcquired. A window opened before the store is ready sets
 * waitingForStore, so OnInitialized fills it later or OnInitializeFailed reports a connection
 * problem. DetachWindows drops the attached window's subscriptions and the pending wait.
 */
using System;
using System.Collections.Generic;
using Ui;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Iap
{
    public class BushidoIapManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Set by the first instance's Awake; later instances only warn, and OnDestroy clears it
        /// only for the registered instance.
        /// </summary>
        private static BushidoIapManager instance;

        /// <summary>
        /// Null until OnInitialized; buying, clicking a shop item and filling products all need it.
        /// </summary>
        private IStoreController storeController;
        /// <summary>
        /// True from UnityPurchasing.Initialize until either callback, so a second
        /// InitializePurchasing call starts nothing.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Set when a window opens before the store is ready. OnInitialized then fills the window,
        /// and DetachWindows clears the flag so a closed window isn't filled.
        /// </summary>
        private bool waitingForStore;
        /// <summary>
        /// After OpenStoreWindow, at most one of these two is set, because DetachWindows runs
        /// first.
        /// </summary>
        private UIShopWindow shopWindow;
        private UIStoreWindow storeWindow;
        /// <summary>
        /// The product last clicked in the shop window; the buy button buys this one.
        /// </summary>
        private string selectedProductId;

        public event Action<Product, BushidoIapAssets.ProductExtraData> OnStoreProductAcquired;
        public event Action OnStoreWindowClose;
        public event Action OnConnectionProblem;

        public static BushidoIapManager Instance { get { return instance; } }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogWarning("[BushidoIapManager] BushidoIapManager has multiple instances and it should have only one.", this);
            }
        }

        private void Start()
        {
            InitializePurchasing();
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void InitializePurchasing()
        {
            // An existing controller or a pending initialization makes this a no-op.
            if (storeController != null || initializing)
                return;

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string id in BushidoIapItemIds.IdList)
            {
                builder.AddProduct(id, ProductType.Consumable);
            }
            // Set before Initialize, so the guard above already holds while the store answers.
            initializing = true;
            UnityPurchasing.Initialize(this, builder);
        }

        #region Windows

        public void OpenStoreWindow(UIShopWindow uiShopWindow = null)
        {
            // Unhooks any window from an earlier call first, so its handlers don't stay subscribed
            // and a pending wait is dropped.
            DetachWindows();

            // A shop window passed in is only hooked to events; without one, the standalone store
            // window is opened through UIManager.
            if (uiShopWindow != null)
            {
                shopWindow = uiShopWindow;
                shopWindow.OnOutsideInAppItemClick += OnInAppItemClick;
                shopWindow.OnInAppBuyButtonClick += OnInAppBuyButtonClick;
                shopWindow.OnInAppNotificationConfirm += OnInAppNotificationConfirm;
                shopWindow.OnShopStateChange += OnShopStateChange;
                shopWindow.OnShopWindowCloseButtonClick += CloseStore;
            }
            else
            {
                storeWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIStoreWindow) as UIStoreWindow;
                storeWindow.OnOutsideProductGotClicked += BuyProduct;
                storeWindow.OnOutsideButtonCloseClicked += CloseStore;
                // Shows the player's current mon as soon as the window opens.
                storeWindow.UpdateMoney(GetPlayerMon());
            }

            // With the store ready, products are filled now; otherwise the window waits for
            // OnInitialized, and the store window shows its network check meanwhile.
            if (storeController != null)
            {
                PopulateProducts();
            }
            else
            {
                waitingForStore = true;
                if (storeWindow != null)
                    storeWindow.SetActiveCheckingNetworkConnection(true);
                // Retries initialization when an earlier attempt failed; does nothing while one is
                // still pending.
                InitializePurchasing();
            }
        }

        private void PopulateProducts()
        {
            // The shop window fills its slots in IdList order and skips unavailable products. For
            // example, with 4 slots, 5 available products fill slots 0 to 3 and the fifth is
            // dropped, while 2 available products fill slots 0 and 1 and hide slots 2 and 3.
            if (shopWindow != null)
            {
                UIShopInAppItem[] slots = shopWindow.InAppItemSlots;
                int slot = 0;
                foreach (string id in BushidoIapItemIds.IdList)
                {
                    Product product = storeController.products.WithID(id);
                    if (product == null || !product.availableToPurchase || slot >= slots.Length)
                        continue;

                    BushidoIapAssets.ProductExtraData extra = BushidoIapAssets.GetExtraData(id);
                    slots[slot].gameObject.SetActive(true);
                    slots[slot].SetSlot(id);
                    slots[slot].UpdatePackSlot(extra.Title, extra.SpriteName, extra.Description, product.metadata.localizedPriceString,
                        extra.IsBundle, extra.IsBestDeal, extra.IsTopSeller, extra.UseMore, extra.UseOff, extra.Percent);
                    slot++;
                }
                // Continues from the first unused slot and hides the rest.
                for (; slot < slots.Length; slot++)
                {
                    slots[slot].gameObject.SetActive(false);
                }
            }
            else if (storeWindow != null)
            {
                storeWindow.SetActiveCheckingNetworkConnection(false);
                // Clears earlier products so a repeat fill doesn't duplicate entries.
                storeWindow.CleanProducts();
                foreach (string id in BushidoIapItemIds.IdList)
                {
                    Product product = storeController.products.WithID(id);
                    BushidoIapAssets.ProductExtraData extra = BushidoIapAssets.GetExtraData(id);
                    // The store window lists no bundles.
                    if (product == null || !product.availableToPurchase || extra.IsBundle)
                        continue;

                    // Products with mon are listed as resource products, flagged when UseMore or
                    // UseOff is set. All others are listed as lucky charm products.
                    if (extra.Mon > 0)
                        storeWindow.PupulateResourceProduct(id, product.metadata.localizedPriceString, extra.Mon, extra.SpriteName, extra.Title, extra.UseMore || extra.UseOff, extra.Percent);
                    else
                        storeWindow.PopulateLuckyCharmsProduct(id, product.metadata.localizedPriceString, extra.Title);
                }
            }
        }

        private void OnInAppItemClick(string productId)
        {
            // Clicks are ignored until the store is ready or when the id is unknown to it.
            Product product = storeController == null ? null : storeController.products.WithID(productId);
            if (product == null)
                return;

            selectedProductId = productId;
            BushidoIapAssets.ProductExtraData extra = BushidoIapAssets.GetExtraData(productId);
            // Only bundles show their contents; their items are instantiated just for the catalog
            // display.
            Item[] items = extra.IsBundle ? InstantiateProductItems(extra).ToArray() : null;
            shopWindow.PopulateInAppCatalog(extra.Title, extra.SpriteName, extra.Flavor, extra.Description, product.metadata.localizedPriceString, extra.IsBundle, items);
        }

        private void OnInAppBuyButtonClick()
        {
            BuyProduct(selectedProductId);
        }

        private void OnInAppNotificationConfirm()
        {
            shopWindow.SetInAppStorageNotificationActive(false);
        }

        private void OnShopStateChange(UIShopWindow.ShopState state)
        {
            // Leaving the InApp state releases the shop window as if it were closed.
            if (state != UIShopWindow.ShopState.InApp)
                CloseStore();
        }

        private void CloseStore()
        {
            // OnStoreWindowClose is raised only when a window was attached, so a repeat close
            // raises nothing.
            bool wasOpen = shopWindow != null || storeWindow != null;
            DetachWindows();
            if (wasOpen && OnStoreWindowClose != null)
                OnStoreWindowClose();
        }

        private void DetachWindows()
        {
            waitingForStore = false;
            if (shopWindow != null)
            {
                shopWindow.OnOutsideInAppItemClick -= OnInAppItemClick;
                shopWindow.OnInAppBuyButtonClick -= OnInAppBuyButtonClick;
                shopWindow.OnInAppNotificationConfirm -= OnInAppNotificationConfirm;
                shopWindow.OnShopStateChange -= OnShopStateChange;
                shopWindow.OnShopWindowCloseButtonClick -= CloseStore;
                // Releases an input block left by a pending purchase.
                shopWindow.SetActiveShopInputsBlock(false);
                shopWindow = null;
            }
            if (storeWindow != null)
            {
                storeWindow.OnOutsideProductGotClicked -= BuyProduct;
                storeWindow.OnOutsideButtonCloseClicked -= CloseStore;
                // The store window was opened by this manager and is closed here; the shop window
                // is only unhooked.
                UIManager.Instance.CloseWindow(UIEnumIdentifier.UIStoreWindow);
                storeWindow = null;
            }
        }

        /// <summary>
        /// Drops the window and the wait, shows a centre notice when NotifyManager exists, and
        /// raises OnConnectionProblem.
        /// </summary>
        private void ConnectionProblem()
        {
            DetachWindows();
            if (NotifyManager.Instance != null)
                NotifyManager.Instance.ShowCenterNotification("The store is not available. Check your connection.");
            if (OnConnectionProblem != null)
                OnConnectionProblem();
        }

        #endregion

        #region Purchase

        private void BuyProduct(string productId)
        {
            // Without a store controller, buying reports a connection problem instead.
            if (storeController == null)
            {
                ConnectionProblem();
                return;
            }

            Product product = storeController.products.WithID(productId);
            if (product == null || !product.availableToPurchase)
            {
                // An unavailable product only logs a warning; the window stays attached.
                Debug.LogWarning("[BushidoIapManager] Product " + productId + " is not available.");
                return;
            }

            Debug.Log("[BushidoIapManager] Buying " + productId);
            if (shopWindow != null)
                shopWindow.SetActiveShopInputsBlock(true);
            storeController.InitiatePurchase(product);
        }

        /// <summary>
        /// Grants a product's mon and items to the live player or, when there is none, to
        /// CachedPersistenceController, then saves. It returns true when at least one item went to
        /// player storage because it couldn't be packed.
        /// </summary>
        private bool GrantProduct(BushidoIapAssets.ProductExtraData extra)
        {
            bool storedInPlayerStorage = false;
            PlayerComponent player = PlayerComponent.Instance;
            CachedPersistenceController cached = CachedPersistenceController.Instance;

            // Mon goes to the player when present, otherwise to the cached save; with neither, no
            // mon is granted.
            if (extra.Mon > 0)
            {
                if (player != null)
                    player.AddMon(extra.Mon);
                else if (cached != null)
                    cached.AddMoney(extra.Mon);
            }

            foreach (Item item in InstantiateProductItems(extra))
            {
                if (player != null)
                {
                    Backpack backpack = player.GetComponent<Backpack>();
                    if (backpack.CanPack(item))
                    {
                        backpack.Pack(item);
                        continue;
                    }
                    // An item that doesn't fit the player's backpack goes into the storage
                    // backpack, which is then refreshed.
                    PlayerStorageDataManager.Instance.Backpack.Pack(item);
                    PlayerStorageDataManager.Instance.RefreshInfinitude();
                }
                else if (cached != null)
                {
                    if (cached.CanPack(item))
                    {
                        cached.Pack(item);
                        continue;
                    }
                    cached.StoreInPlayerStorage(item);
                }
                // Reached only by items that weren't packed into a backpack.
                storedInPlayerStorage = true;
            }

            // Saves through whichever owner received the grant.
            if (player != null)
                PersistenceManager.Instance.SaveStateData();
            else if (cached != null)
                cached.CachedSaveStateData();

            return storedInPlayerStorage;
        }

        /// <summary>
        /// Turns the product's ItemsIds (item id to count) into item instances. A stackable item
        /// becomes one instance with Quantity set to the count. Any other item becomes count
        /// instances, so {"x": 3} gives three items, and a count of 0 or 1 gives one. Ids that
        /// ItemsManager can't instantiate are skipped, and a null ItemsIds gives an empty list.
        /// </summary>
        private List<Item> InstantiateProductItems(BushidoIapAssets.ProductExtraData extra)
        {
            var items = new List<Item>();
            if (extra.ItemsIds == null)
                return items;

            foreach (KeyValuePair<string, int> entry in extra.ItemsIds)
            {
                Item item = ItemsManager.Instance.InstantiateItem(entry.Key);
                if (item == null)
                    continue;

                items.Add(item);
                if (item.ItemData.Stackable)
                {
                    item.ItemData.Quantity = entry.Value;
                    continue;
                }
                for (int i = 1; i < entry.Value; i++)
                {
                    items.Add(ItemsManager.Instance.InstantiateItem(entry.Key));
                }
            }
            return items;
        }

        private int GetPlayerMon()
        {
            if (PlayerComponent.Instance != null)
                return PlayerComponent.Instance.GetMon();
            // Falls back to the cached save's money, or 0 with neither.
            return CachedPersistenceController.Instance != null ? CachedPersistenceController.Instance.GetMoney() : 0;
        }

        #endregion

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("[BushidoIapManager] Store initialized.");
            storeController = controller;
            initializing = false;
            // Fills a window that opened while the store was still initializing.
            if (waitingForStore)
            {
                waitingForStore = false;
                PopulateProducts();
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("[BushidoIapManager] Store initialization failed: " + error);
            // Clearing the flag lets a later OpenStoreWindow retry initialization.
            initializing = false;
            if (waitingForStore)
                ConnectionProblem();
        }

        /// <summary>
        /// Grants the paid product, updates whichever window is attached, notifies, and raises
        /// OnStoreProductAcquired. Returning Complete tells Unity Purchasing the purchase is
        /// finished.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Product product = args.purchasedProduct;
            BushidoIapAssets.ProductExtraData extra = BushidoIapAssets.GetExtraData(product.definition.id);
            Debug.Log("[BushidoIapManager] Purchase of " + product.definition.id + " paid.");

            bool storedInPlayerStorage = GrantProduct(extra);
            if (shopWindow != null)
            {
                shopWindow.SetActiveShopInputsBlock(false);
                // The storage notice shows only when some item went to player storage.
                shopWindow.SetInAppStorageNotificationActive(storedInPlayerStorage);
            }
            if (storeWindow != null)
                storeWindow.UpdateMoney(GetPlayerMon());
            if (NotifyManager.Instance != null)
                NotifyManager.Instance.ShowCenterNotification("Purchase confirmed");
            if (OnStoreProductAcquired != null)
                OnStoreProductAcquired(product, extra);

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Nothing is granted; the shop input block is released and a notice is shown.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("[BushidoIapManager] Purchase of " + product.definition.id + " not completed: " + failureReason);
            if (shopWindow != null)
                shopWindow.SetActiveShopInputsBlock(false);
            if (NotifyManager.Instance != null)
                NotifyManager.Instance.ShowCenterNotification("The purchase was not completed.");
        }

        #endregion
    }
}
