// The shop part of a level: Akō Castle's smith with the shop window and its pop-ups; the in-app store on every level's world map.
using System;
using System.Collections.Generic;
using Iap;
using SmartObjects;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Public, so code outside this class can read where the smith stands.
        /// </summary>
        public static readonly Vector3 SMITH_POSITION = new Vector3(-6f, 0f, -4f);
        /// <summary>
        /// Used as the smith vendor entry's ScrolId.
        /// </summary>
        private const string SMITH_UPGRADE_ITEM = "Q_Letter";

        /// <summary>
        /// These subtypes are copied into the smith's allowed negotiation list.
        /// </summary>
        private static readonly ItemData.SubtypeEnum[] SMITH_SUBTYPES =
        {
            ItemData.SubtypeEnum.Melee, ItemData.SubtypeEnum.Ranged, ItemData.SubtypeEnum.Armor, ItemData.SubtypeEnum.Helm, ItemData.SubtypeEnum.Arrow
        };

        // The smith's stock by vendor level (fixed items of its presets).
        private static readonly string[][] SMITH_STOCK =
        {
            new[] { "W_Katana", "W_Yumi", "A_Tatami", "M_Arrow" },
            new[] { "W_Katana", "W_Yumi", "A_Tatami", "M_Arrow", "W_Katana_sup", "A_Kusari" }
        };

        /// <summary>
        /// The item categories and the store are built on every level. The shop window and the
        /// smith are built only when the active scene is named like Level_A_AkoCastle.
        /// </summary>
        static partial void LevelShop(SceneBuilder scene, UIManager ui, GameObject player)
        {
            ItemCategories(scene.Find<ItemsManager>());
            Store(scene, ui);
            if (SceneManager.GetActiveScene().name == GameState.STATE.Level_A_AkoCastle.ToString())
            {
                ShopWindow(scene, ui);
                Smith(scene);
            }
        }

        /// <summary>ItemsManager's item categories, the shopkeepers' filters and the smith's presets by level.</summary>
        private static void ItemCategories(ItemsManager items)
        {
            // Each row pairs a category id with its subtypes. All takes every value of SubtypeEnum
            // through Enum.GetValues, so it follows the enum if members are added.
            object[][] categories =
            {
                new object[] { ItemsManager.ItemCategorieEnum.All, (ItemData.SubtypeEnum[])Enum.GetValues(typeof(ItemData.SubtypeEnum)) },
                new object[] { ItemsManager.ItemCategorieEnum.Weapon, new[] { ItemData.SubtypeEnum.Melee, ItemData.SubtypeEnum.Ranged, ItemData.SubtypeEnum.Arrow } },
                new object[] { ItemsManager.ItemCategorieEnum.Armor, new[] { ItemData.SubtypeEnum.Armor, ItemData.SubtypeEnum.Helm } }
            };
            List<ItemsManager.CategorieData> list = new List<ItemsManager.CategorieData>();
            foreach (object[] row in categories)
            {
                ItemsManager.ItemCategorieEnum id = (ItemsManager.ItemCategorieEnum)row[0];
                // The sprite name comes from the enum name, for example "GUI_filter_Weapon". The
                // subtype array is copied into a new list.
                list.Add(new ItemsManager.CategorieData { Id = id, SpriteName = "GUI_filter_" + id, SubTypes = new List<ItemData.SubtypeEnum>((ItemData.SubtypeEnum[])row[1]) });
            }
            SceneBuilder.Set(items, "itemsCategoriesList", list);
            // The smith filters by All, Weapon and Armor; the IAP shopkeeper only by All.
            SceneBuilder.Set(items, "shopkeeperItemsCategoriesList", new List<ItemsManager.ShopkeeperItemsCategoriesData>
            {
                new ItemsManager.ShopkeeperItemsCategoriesData { Id = Shopkeeper.ShopkeeperType.Smith, Categories = new[] { ItemsManager.ItemCategorieEnum.All, ItemsManager.ItemCategorieEnum.Weapon, ItemsManager.ItemCategorieEnum.Armor } },
                new ItemsManager.ShopkeeperItemsCategoriesData { Id = Shopkeeper.ShopkeeperType.IAP, Categories = new[] { ItemsManager.ItemCategorieEnum.All } }
            });
            // Fixed items are the stock names joined by newlines, so level 0 gives
            // "W_Katana\nW_Yumi\nA_Tatami\nM_Arrow". Random items stay empty.
            SceneBuilder.Set(items, "smithPresets", Records(items, "smithPresets", new[]
            {
                new object[] { "elementName", "Smith level 0", "characterPresetId", CharacterPresetIdEnum.Smith_Level_0, "fixedItems", string.Join("\n", SMITH_STOCK[0]), "randomItems", "" },
                new object[] { "elementName", "Smith level 1", "characterPresetId", CharacterPresetIdEnum.Smith_Level_1, "fixedItems", string.Join("\n", SMITH_STOCK[1]), "randomItems", "" }
            }));
        }

        /// <summary>The smith: a tappable NPC with its trader's backpack, restocked from its vendor level's preset, and VendorsManager's levels.</summary>
        private static void Smith(SceneBuilder scene)
        {
            // Level 0 is free and level 1 costs 5000, the figure the master smith's dialog quotes.
            // Each level names the preset whose stock it uses.
            VendorsManager.VendorLevelData[] levels =
            {
                new VendorsManager.VendorLevelData { Title = "Apprentice Smith", Dialog = "Help me to improve my forge!", Price = 0, Preset = CharacterPresetIdEnum.Smith_Level_0 },
                new VendorsManager.VendorLevelData { Title = "Master Smith", Dialog = "With 5,000 mon I can forge superior blades and armor.", Price = 5000, Preset = CharacterPresetIdEnum.Smith_Level_1 }
            };
            // A single vendor entry, for the smith, replaces the whole vendorsInspector array.
            SceneBuilder.Set(scene.Find<VendorsManager>(), "vendorsInspector", new[]
            {
                new VendorsManager.VendorInspector { Id = Shopkeeper.ShopkeeperType.Smith, ScrolId = SMITH_UPGRADE_ITEM, VendorLevelDatas = levels }
            });

            GameObject smith = scene.Object("Shopkeeper_Smith", null);
            // The tag and the layer both use SmartObject, so whatever looks up smart objects by
            // tag or by layer finds the smith.
            smith.tag = Tags.SmartObject.ToString();
            smith.layer = LayerMask.NameToLayer("SmartObject");
            smith.transform.position = SMITH_POSITION;
            // The smith faces world +x.
            smith.transform.rotation = Quaternion.LookRotation(Vector3.right);
            CapsuleCollider capsule = smith.AddComponent<CapsuleCollider>();
            capsule.radius = 0.4f;
            capsule.height = 1.8f;
            // With height 1.8 and centre 0.9, the capsule runs from the ground at y 0 up to 1.8.
            capsule.center = new Vector3(0f, 0.9f, 0f);
            CharacterComponent character = smith.AddComponent<CharacterComponent>();
            SceneBuilder.Set(character, "name", "Smith");
            SceneBuilder.Set(character, "buttonSpriteName", "GUI_Vendor_Smith");
            // The smith starts with 20000 mon.
            SceneBuilder.Set(character, "mon", 20000);
            smith.AddComponent<Backpack>();
            smith.AddComponent<EquipmentManager>();
            smith.AddComponent<Trader>();
            smith.AddComponent<InventoryInitializer>();
            // The smith faces +x, so the local offset of 1.2 along z places the approach point at
            // world (-4.8, 0, -4), in front of the smith.
            Transform approach = scene.Object("ApproachPoint", smith.transform).transform;
            approach.localPosition = new Vector3(0f, 0f, 1.2f);
            // Facing local back turns the approach point toward the smith.
            approach.localRotation = Quaternion.LookRotation(Vector3.back);
            SmartObject smartObject = smith.AddComponent<SmartObject>();
            SceneBuilder.Set(smartObject, "approachingTransform", approach);
            // An angle threshold of 360 accepts any facing. A squared distance of 1 means arrival
            // within 1 unit.
            SceneBuilder.Set(smartObject, "directionAngleThreshold", 360f);
            SceneBuilder.Set(smartObject, "sqrDistanceThreshold", 1f);
            smith.AddComponent<TapReceiver>();
            Shopkeeper shopkeeper = smith.AddComponent<Shopkeeper>();
            SceneBuilder.Set(shopkeeper, "shopkeeperType", Shopkeeper.ShopkeeperType.Smith);
            SceneBuilder.Set(shopkeeper, "useUpgrade", true);
            // A new list copies the static array, so changes to the shopkeeper's list leave
            // SMITH_SUBTYPES untouched.
            SceneBuilder.Set(shopkeeper, "allowedSubtypesInNegotiation", new List<ItemData.SubtypeEnum>(SMITH_SUBTYPES));
        }

        /// <summary>The shop window: menu tabs, showcase, scroll view slots, filters, catalog, quantity and upgrade pop-ups, the InApp tab.</summary>
        private static void ShopWindow(SceneBuilder scene, UIManager ui)
        {
            UIShopWindow shop = scene.Window<UIShopWindow>(ui, UIEnumIdentifier.UIShopWindow);
            SceneBuilder.Set(shop, "returnSpriteName", "GUI_button_return");
            // Each call pairs one of the window's field names with the method its click calls.
            // Field names such as sellButtonConatiner are used as the window declares them.
            SceneBuilder.Button(shop, "closeButtonSprite", "OnCloseButtonClick");
            SceneBuilder.Button(shop, "buyButtonContainer", "OnBuyMenuButtonClick");
            SceneBuilder.Button(shop, "inAppButtonContainer", "OnResourcesMenuButtonClick");
            SceneBuilder.Button(shop, "upgradeButtonContainer", "OnUpgradeMenuButtonClick");
            SceneBuilder.Button(shop, "sellButtonConatiner", "OnSellMenuButtonClick");
            SceneBuilder.Button(shop, "repairButtonContainer", "OnRepairMenuButtonClick");
            SceneBuilder.Button(shop, "actionButton", "OnActionButtonClick");
            SceneBuilder.Button(shop, "filterMenuButtonSprite", "OnFilterMenuClick");
            SceneBuilder.Button(shop, "iapStorageNotification", "OnInAppStorageNotificationOkClick");
            // The button's object also gets a UISprite.
            SceneBuilder.Button(shop, "upgradeYesButton", "OnUpgradeYesButtonClick").gameObject.AddComponent<UISprite>();

            Transform grid = ((UIGrid)SceneBuilder.Get(shop, "itemsGrid")).transform;
            // Passing false to SetParent keeps the grid's local position, rotation and scale, not
            // its world ones.
            grid.SetParent(((GameObject)SceneBuilder.Get(shop, "scrollViewContainer")).transform, false);
            // Twelve item slots go under the grid, named Slot0 to Slot11.
            SceneBuilder.Set(shop, "itemSlots", ShopSlots<UIShopDragAndDropItem>(scene, shop, grid, "Slot", 12, "OnTap"));
            SceneBuilder.Set(shop, "showcaseItemSlots", ShopSlots<UIShopShowcaseItem>(scene, shop, ((GameObject)SceneBuilder.Get(shop, "showcaseContainer")).transform, "Showcase", 3, "OnTap"));
            Transform upgrade = ((GameObject)SceneBuilder.Get(shop, "upgradeContainer")).transform;
            // The upgrade container gets three item slots, and then the yes button is moved into
            // the same container.
            SceneBuilder.Set(shop, "upgradeItems", ShopSlots<UIShopShowcaseItem>(scene, shop, upgrade, "UpgradeItem", 3, "OnTap"));
            ((UIButton)SceneBuilder.Get(shop, "upgradeYesButton")).transform.SetParent(upgrade, false);
            Transform filters = ((GameObject)SceneBuilder.Get(shop, "filterOpenContainer")).transform;
            // Four filter buttons go under the open filter container.
            SceneBuilder.Set(shop, "filterOpenButtons", ShopSlots<UIShopFilterCategorie>(scene, shop, filters, "Filter", 4, "OnFilterClick"));

            UIShopQuantityPopUp quantity = Part<UIShopQuantityPopUp>(scene, shop, "quantityPopUp");
            SceneBuilder.Set(quantity, "uiShopWindow", shop);
            SceneBuilder.Button(quantity, "buyButton", "OnBuyButtonClick");
            // The cancel button is a new child of the pop-up, and its click calls the pop-up's
            // OnCancelButtonClick.
            SceneBuilder.Button(scene.Object("ButtonCancel", quantity.transform), quantity, "OnCancelButtonClick");
            UISlider quantitySlider = (UISlider)SceneBuilder.Get(quantity, "quantitySlider");
            // Every slider change calls the pop-up's UpdateCurrentQuantity.
            EventDelegate.Add(quantitySlider.onChange, new EventDelegate(quantity, "UpdateCurrentQuantity"));
            UISprite quantityBar = scene.Object("Foreground", quantitySlider.transform, typeof(UISprite)).GetComponent<UISprite>();
            quantityBar.width = 400;
            // The new 400-wide sprite becomes the slider's foreground through its mFG field.
            SceneBuilder.Set(quantitySlider, "mFG", quantityBar);

            // Builds the nesting inAppContainer, then its scroll view, then the in-app grid.
            Transform inApp = ((GameObject)SceneBuilder.Get(shop, "inAppContainer")).transform;
            ((UIScrollView)SceneBuilder.Get(shop, "inAppScrollViewPanel")).transform.SetParent(inApp, false);
            Transform inAppGrid = ((UIGrid)SceneBuilder.Get(shop, "inAppItemsGrid")).transform;
            inAppGrid.SetParent(((UIScrollView)SceneBuilder.Get(shop, "inAppScrollViewPanel")).transform, false);
            // The slot count follows BushidoIapItemIds.IdList, giving one slot per listed id. This
            // field is set through the window's property, not by name.
            shop.InAppItemSlots = ShopSlots<UIShopInAppItem>(scene, shop, inAppGrid, "InAppItem", BushidoIapItemIds.IdList.Count, "OnTap");
            Transform bundle = ((GameObject)SceneBuilder.Get(shop, "inAppCatalogBundleItemsContainer")).transform;
            // Exactly one bundle slot is made, so element 0 is taken.
            UIShopInAppCatalogBundle bundleSlot = ShopSlots<UIShopInAppCatalogBundle>(scene, shop, bundle, "Bundle", 1, "OnTap")[0];
            SceneBuilder.Set(shop, "inAppCatalogBundle", bundleSlot);
            Transform bundleGrid = ((UIGrid)SceneBuilder.Get(shop, "inAppCatalogItemsGrid")).transform;
            bundleGrid.SetParent(bundle, false);
            UIShopInAppCatalogItem[] bundleItems = ShopSlots<UIShopInAppCatalogItem>(scene, shop, bundleGrid, "BundleItem", 5, "OnTap");
            for (int i = 0; i < bundleItems.Length; i++)
            {
                // SetSlot gives each of the five bundle items its index, 0 to 4.
                bundleItems[i].SetSlot(i);
            }
            SceneBuilder.Set(shop, "inAppCatalogItemSlots", bundleItems);
            // SetParent carries a whole subtree. The containers filled in the calls before 490
            // (actionButton, weaponContainer, helmAndArmorContainer, generalContainer) therefore
            // keep their children when they move under catalogContainer, and filterOpenContainer
            // moves under filterPanel before its background joins it.
            Under(shop, "levelAndTitleContainer", "shopkeeprLevel", "shopkeeperTitle");
            Under(shop, "buyButtonContainer", "buyButtonActive", "buyButtonInactive");
            Under(shop, "inAppButtonContainer", "suppliesButtonActive", "suppliesButtonInactive");
            Under(shop, "upgradeButtonContainer", "upgradeButtonActive", "upgradeButtonInactive");
            Under(shop, "sellButtonConatiner", "sellButtonActive", "sellButtonInactive");
            Under(shop, "repairButtonContainer", "repairButtonActive", "repairButtonInactive");
            Under(shop, "filterPanel", "filterMenuButtonSprite", "filterOpenContainer");
            Under(shop, "filterOpenContainer", "filterOpenBacground");
            Under(shop, "weaponContainer", "weaponRangeLabel", "weaponDamageLabel", "weaponSpeedLabel", "weaponDefenseLabel", "weaponCriticalLabel", "weaponDurabilityLabel");
            Under(shop, "helmAndArmorContainer", "helmAndArmorProtectionLabel", "helmAndArmorEncumbranceLabel", "helmAndArmorDeflectionLabel", "helmAndArmorDurabilityLabel");
            Under(shop, "generalContainer", "generalEffectDescriptionLabel");
            Under(shop, "actionButton", "actionButtonSprite", "actionButtonLabel");
            Under(shop, "catalogContainer", "itemName", "itemTexture", "frameSprite", "itemDescription", "itemInAppDescription", "itemPrice", "itemPriceMon",
                "itemDurabilityBar", "itemDurabilityBarForeground", "itemDurabilityOrQuantityLabel", "actionButton", "weaponContainer", "helmAndArmorContainer", "generalContainer");
            Under(shop, "upgradeYesButton", "upgradeYesButtonLabel");
            Under(shop, "upgradeContainer", "upgradeDialog", "monQuantity", "monCheck", "kokuQuantity", "kokuCheck", "scrollQuantity", "scrollName", "scrollCheck");
            // Hiding comes last, after every part has its place in the hierarchy.
            SceneBuilder.Hide(shop, "quantityPopUp", "iapStorageNotification", "inputBlocker", "filterOpenContainer", "upgradeContainer", "inAppContainer", "catalogContainer");
        }

        /// <summary>Moves the placeholders of owner's fields under the placeholder of its container field, as the window's hierarchy holds them.</summary>
        private static void Under(MonoBehaviour owner, string container, params string[] fields)
        {
            // The container is resolved once and reused for every field.
            Transform parent = ShopPart(owner, container);
            foreach (string field in fields)
            {
                // Passing false keeps each part's local transform values under its new parent.
                ShopPart(owner, field).SetParent(parent, false);
            }
        }

        private static Transform ShopPart(MonoBehaviour owner, string field)
        {
            object value = SceneBuilder.Get(owner, field);
            // A field may hold a GameObject or any Component. A value that is neither makes the
            // cast throw, and a null value throws on .transform.
            return value is GameObject ? ((GameObject)value).transform : ((Component)value).transform;
        }

        /// <summary>count slots of type T under parent, each wired to the shop window and tapped through method.</summary>
        private static T[] ShopSlots<T>(SceneBuilder scene, MonoBehaviour window, Transform parent, string name, int count, string method) where T : MonoBehaviour
        {
            // A count of 0 yields an empty array, and no objects are created.
            T[] slots = new T[count];
            for (int i = 0; i < count; i++)
            {
                slots[i] = scene.Object(name + i, parent, typeof(T)).GetComponent<T>();
                SceneBuilder.Set(slots[i], "window", window);
                // The slot's own object becomes its button, calling method on the slot itself.
                SceneBuilder.Button(slots[i].gameObject, slots[i], method);
            }
            return slots;
        }

        /// <summary>The store window of the kept BushidoIapManager (coin packs and the charms pack), opened from the world map's store button.</summary>
        private static void Store(SceneBuilder scene, UIManager ui)
        {
            UIStoreWindow store = scene.Window<UIStoreWindow>(ui, UIEnumIdentifier.UIStoreWindow);
            SceneBuilder.Button(scene.Object("ButtonClose", store.transform), store, "CloseButtonClick");
            // Six resource products go in this array; a seventh object is made for the lucky
            // charms.
            UIStoreProduct[] products = new UIStoreProduct[6];
            // The loop runs to Length inclusive: i from 0 to 5 makes Product0 to Product5, and i
            // equal to 6 makes LuckyCharms.
            for (int i = 0; i <= products.Length; i++)
            {
                GameObject product = scene.Object(i < products.Length ? "Product" + i : "LuckyCharms", store.transform, typeof(BoxCollider), typeof(UIStoreProduct));
                SceneBuilder.Set(product.GetComponent<UIStoreProduct>(), "uiStoreWindow", store);
                // Every product, the lucky charms included, starts inactive.
                product.SetActive(false);
                if (i < products.Length)
                {
                    products[i] = product.GetComponent<UIStoreProduct>();
                }
                else
                {
                    SceneBuilder.Set(store, "luckyCharmsProduct", product.GetComponent<UIStoreProduct>());
                }
            }
            SceneBuilder.Set(store, "resourceProducts", products);
            // Passing true also finds the world map window while it is inactive, so the store
            // button always gets a parent.
            UIWorldMapWindow map = ui.GetComponentInChildren<UIWorldMapWindow>(true);
            SceneBuilder.Button(scene.Object("ButtonStore", map.transform), map, "OnStoreButtonClickCallBack");
        }

        /// <summary>The kept EngagementManager's connection check and new-version window: it asks the new-version engagement when the scene
        /// at build index 1 (Menu) loads.</summary>
        internal static void Engagement(SceneBuilder scene, UIManager ui)
        {
            // ConnectionCheck runs only when no InternetConnectionManager exists, so an existing
            // one is kept.
            if (scene.Find<InternetConnectionManager>() == null)
            {
                ConnectionCheck(scene);
            }
            UINewVersionAvailableWindow version = scene.Window<UINewVersionAvailableWindow>(ui, UIEnumIdentifier.UINewVersionAvailableWindow);
            SceneBuilder.Button(scene.Object("ButtonOk", version.transform), version, "OnOkClicked");
        }

        /// <summary>The daily rewards window of the kept EngagementManager, with the week's days and the description of a day's item: it
        /// shows after the save loads in the scene at build index 3, and Collect gives the item to CachedPersistenceController.</summary>
        internal static void DailyRewards(SceneBuilder scene, UIManager ui)
        {
            UIDailyRewardsWindow daily = scene.Window<UIDailyRewardsWindow>(ui, UIEnumIdentifier.UIDailyRewardsWindow);
            SceneBuilder.Button(daily, "buttonCollect", "OnCollectButtonClick");
            // Seven days, with dayIndex set from 0 to 6 in order.
            UIDailyRewardsDay[] days = new UIDailyRewardsDay[7];
            for (int i = 0; i < days.Length; i++)
            {
                days[i] = scene.Object("Day" + i, daily.transform, typeof(BoxCollider), typeof(UIDailyRewardsDay)).GetComponent<UIDailyRewardsDay>();
                SceneBuilder.Set(days[i], "window", daily);
                SceneBuilder.Set(days[i], "dayIndex", i);
                // Each day starts with its check mark and its today and tomorrow cursors hidden.
                SceneBuilder.Hide(days[i], "check", "todayCursor", "tomorrowCursor");
            }
            SceneBuilder.Set(daily, "days", days);
            // The item description window is built after the days are in place.
            ItemDescriptionWindow(scene, ui);
        }
    }
}
