/*
 * Opens the smith's shop with ShopOpen, over the god save or a copy edited by string replacement,
 * and drives it with clicks on UI paths. Each test checks Mon, the player's Backpack and the
 * smith's Backpack alongside the labels. Count adds up the quantities of one item id over the
 * non-null slots, so stacks split across slots are summed. SlotOf finds a scroll view slot by its
 * icon's sprite name. The in-app tests check that an unpaid purchase grants nothing and that, with
 * UnityPurchasing.StandInPurchasesPaid set, a purchase grants its bundle. The flag is cleared in a
 * finally block so later tests see it off.
 */
using System.Linq;
using SmartObjects;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>Akō Castle's smith (buy, sell, repair, quantity and upgrade pop-ups) and the shop's in-app tab.</summary>
    public class ShopTests
    {
        private const string SHOP = "UIShopWindow/";
        private const string CATALOG = SHOP + "catalogContainer/";
        private const string SLOTS = SHOP + "scrollViewContainer/itemsGrid/Slot";
        private const string QUANTITY = SHOP + "quantityPopUp/";
        private const string IN_APP = SHOP + "inAppContainer/inAppScrollViewPanel/inAppItemsGrid/InAppItem";
        /// <summary>
        /// The shop's centre notification label, which reports the result of each action.
        /// </summary>
        private const string NOTICE = "centerNotificationLabel";

        /// <summary>Akō Castle over the god save (or the one given), the smith's shop opened by a tap on him.</summary>
        private static GameRun ShopOpen(string save = null)
        {
            GameRun game = GameRun.Continue(save);
            // Tapping the smith opens the shop, and three seconds are allowed for the window to
            // appear.
            game.Run("tapon Shopkeeper_Smith", "wait 3");
            return game;
        }

        private static string Label(string path)
        {
            return GameRun.Find<UILabel>(path).text;
        }

        private static int Mon
        {
            get { return PlayerComponent.Instance.GetMon(); }
        }

        private static Item[] Pack
        {
            get { return PlayerController.Instance.GetComponent<Backpack>().Slots; }
        }

        private static int Count(Item[] items, string id)
        {
            // Null slots are skipped. When no slot matches, Sum over nothing gives 0.
            return items.Where(item => item != null && item.ItemData.Id == id).Sum(item => item.ItemData.Quantity);
        }

        private static Item[] SmithStock
        {
            get { return Object.FindObjectOfType<Shopkeeper>().GetComponent<Backpack>().Slots; }
        }

        /// <summary>The scroll view slot (in the tab shown) that holds the item with that icon.</summary>
        private static string SlotOf(string id)
        {
            // Slots are scanned from Slot0 and the scan stops at the first inactive slot. When no
            // active slot shows that sprite name, null is returned.
            for (int i = 0; GameRun.Active(SLOTS + i); i++)
            {
                if (GameRun.Find<UISprite>(SLOTS + i + "/sprite").spriteName == id)
                {
                    return SLOTS + i;
                }
            }
            return null;
        }

        [Fact]
        public void TappingTheSmithOpensHisShopBuyingSpendsMonIntoTheBackpackAndSellingGivesItBack()
        {
            using (GameRun game = ShopOpen())
            {
                Assert.True(GameRun.Active("UIShopWindow"));
                Assert.False(GameRun.Active("UIHudWindow"));
                Assert.Equal("Apprentice Smith", Label(SHOP + "levelAndTitleContainer/shopkeeperTitle"));
                // The god save holds 999999 mon, which the label shows with thousands separators.
                Assert.Equal("999,999", Label(SHOP + "playerMon"));
                Assert.Equal("Katana", Label(SHOP + "showcaseContainer/Showcase0/nameLabel"));
                Assert.Equal("500", Label(SHOP + "showcaseContainer/Showcase0/priceLabel"));

                game.Run("click " + SHOP + "showcaseContainer/Showcase0", "frames 2");
                Assert.Equal("Katana", Label(CATALOG + "itemName"));
                Assert.Equal("Buy", Label(CATALOG + "actionButton/actionButtonLabel"));
                game.Run("click " + CATALOG + "actionButton", "frames 2");
                // 999999 − 500 for the Katana gives 999499.
                Assert.Equal(999499, Mon);
                Assert.Equal(1, Count(Pack, "W_Katana"));
                // The smith's only Katana moved to the player's backpack.
                Assert.Equal(0, Count(SmithStock, "W_Katana"));
                Assert.Equal("999,499", Label(SHOP + "playerMon"));
                Assert.Equal("Purchase confirmed", Label(NOTICE));

                game.Run("click " + SHOP + "sellButtonConatiner", "frames 2");
                // The Katana is found in the sell tab by its icon name.
                game.Run("click " + SlotOf("W_Katana"), "frames 2");
                Assert.Equal("Katana", Label(CATALOG + "itemName"));
                Assert.Equal("Sell", Label(CATALOG + "actionButton/actionButtonLabel"));
                game.Run("click " + CATALOG + "actionButton", "frames 2");
                // It sells back at the full 500, so Mon returns to 999999 and the smith regains
                // the Katana.
                Assert.Equal(999999, Mon);
                Assert.Equal(0, Count(Pack, "W_Katana"));
                Assert.Equal(1, Count(SmithStock, "W_Katana"));
                Assert.Equal("Merchandise sold", Label(NOTICE));

                game.Run("click " + SHOP + "closeButtonSprite", "frames 2");
                Assert.False(GameRun.Active("UIShopWindow"));
                Assert.True(GameRun.Active("UIHudWindow"));
                // After closing, the HUD's money label shows the balance from the shop.
                Assert.Equal("999,999", Label("UIHudWindow/labelMoney"));
            }
        }

        [Fact]
        public void WithoutEnoughMonAPurchaseIsRefusedAndTheQuantityPopUpSellsOnlyWhatCanBePaid()
        {
            // The save's mon is replaced with 60, which is too little for the 500 Katana.
            using (GameRun game = ShopOpen(GameRun.GodSave.Replace("<mon>999999</mon>", "<mon>60</mon>")))
            {
                game.Run("click " + SHOP + "showcaseContainer/Showcase0", "click " + CATALOG + "actionButton", "frames 2");
                Assert.Equal(60, Mon);
                Assert.Equal(0, Count(Pack, "W_Katana"));
                Assert.Equal("You don't have enough coins", Label(NOTICE));

                // Buying a stackable item such as arrows opens the quantity pop-up instead of
                // buying outright.
                game.Run("click " + SlotOf("M_Arrow"), "click " + CATALOG + "actionButton", "frames 2");
                Assert.True(GameRun.Active(QUANTITY + "buyButton"));
                // The smith stocks 20 arrows, and the pop-up starts at 1.
                Assert.Equal("20", Label(QUANTITY + "totalQuantityLabel"));
                Assert.Equal("1", Label(QUANTITY + "currentQuantityLabel"));
                // The quantity slider's bar spans 400 pixels about the screen's centre: dragged to its end, all twenty arrows
                // (100 mon), then back to a quarter of it, five arrows at five times one's price.
                game.Run("drag " + QUANTITY + "quantitySlider 840 360");
                Assert.Equal("20", Label(QUANTITY + "currentQuantityLabel"));
                Assert.Equal("100", Label(QUANTITY + "totalPriceMonLabel"));
                // Twenty arrows cost 100 mon against the 60 held, so Buy is disabled.
                Assert.False(GameRun.Find<UIButton>(QUANTITY + "buyButton").isEnabled);
                game.Run("drag " + QUANTITY + "quantitySlider 535 360");
                Assert.Equal("5", Label(QUANTITY + "currentQuantityLabel"));
                // Five arrows at 5 mon each cost 25.
                Assert.Equal("25", Label(QUANTITY + "totalPriceMonLabel"));
                Assert.True(GameRun.Find<UIButton>(QUANTITY + "buyButton").isEnabled);
                game.Run("click " + QUANTITY + "buyButton", "frames 2");
                Assert.False(GameRun.Active(QUANTITY + "buyButton"));
                // 60 − 25 leaves 35 mon.
                Assert.Equal(35, Mon);
                // 104 arrows after buying 5 means the god save held 99.
                Assert.Equal(104, Count(Pack, "M_Arrow"));
                // The smith's 20 arrows less the 5 sold leaves 15.
                Assert.Equal(15, Count(SmithStock, "M_Arrow"));
            }
        }

        [Fact]
        public void TheSmithRepairsAWornWeaponForItsLostDurability()
        {
            string save = GameRun.GodSave;
            int katana = save.IndexOf("<Id>W_Katana_sup</Id>");
            // The search starts at the Superior Katana's id, so only that item's durability field
            // is edited.
            int percent = save.IndexOf("<PercentOfDurability>1</PercentOfDurability>", katana);
            // 44 is the length of "<PercentOfDurability>1</PercentOfDurability>": 21 characters
            // for the opening tag, 1 for the value and 22 for the closing tag, so exactly that
            // element is cut out.
            save = save.Substring(0, percent) + "<PercentOfDurability>0.5</PercentOfDurability>" + save.Substring(percent + 44);
            using (GameRun game = ShopOpen(save))
            {
                game.Run("click " + SHOP + "repairButtonContainer", "frames 2");
                Assert.Equal("Superior Katana", Label(CATALOG + "itemName"));
                // Half durability shows as 50 out of 100.
                Assert.Equal("50/100", Label(CATALOG + "itemDurabilityOrQuantityLabel"));
                // Repairing the 50 lost points costs 1250, which is 25 mon per point.
                Assert.Equal("1,250", Label(CATALOG + "itemPrice"));
                game.Run("click " + CATALOG + "actionButton", "frames 2");
                Assert.Equal(999999 - 1250, Mon);
                // The weapon's CurrentDurability is back to the full 100.
                Assert.Equal(100f, PlayerComponent.Instance.PrimaryWeapon.GetComponent<AttritionData>().CurrentDurability);
                Assert.Equal("Item repaired", Label(NOTICE));
                // The repair tab lists no slot afterward, so no worn item is left.
                Assert.False(GameRun.Active(SLOTS + "0"));
            }
        }

        [Fact]
        public void UpgradingTheSmithPaysHisPriceRestocksHimAndIsSaved()
        {
            using (GameRun game = ShopOpen())
            {
                Assert.Equal(0, Count(SmithStock, "W_Katana_sup"));
                game.Run("click " + SHOP + "upgradeButtonContainer", "frames 2");
                // The upgrade costs 5000 mon. The check mark is active because the player has
                // enough.
                Assert.Equal("5000", Label(SHOP + "upgradeContainer/monQuantity"));
                Assert.True(GameRun.Active(SHOP + "upgradeContainer/monCheck"));
                game.Run("click " + SHOP + "upgradeContainer/upgradeYesButton", "frames 2");
                Assert.Equal(999999 - 5000, Mon);
                // The smith's vendor level goes from 0 to 1, which gives the Master Smith title.
                Assert.Equal(1, VendorsManager.Instance.GetVendorLevel(Shopkeeper.ShopkeeperType.Smith));
                Assert.Equal("Master Smith", Label(SHOP + "levelAndTitleContainer/shopkeeperTitle"));
                // The upgrade restocks the smith with a Superior Katana.
                Assert.Equal(1, Count(SmithStock, "W_Katana_sup"));
                // Once he is upgraded, the upgrade button is hidden.
                Assert.False(GameRun.Active(SHOP + "upgradeButtonContainer"));
                // The new vendor level is written to the save file.
                Assert.Contains("<Level>1</Level>", game.SaveXml());
            }
        }

        [Fact]
        public void TheInAppTabShowsTheCatalogueAndAPurchaseAnswersUnpaid()
        {
            using (GameRun game = ShopOpen())
            {
                // The arrow count before the purchase, so the unpaid purchase can be shown to
                // grant nothing.
                int arrows = Count(Pack, "M_Arrow");
                game.Run("click " + SHOP + "inAppButtonContainer", "frames 2");
                Assert.Equal("Starter Pack", Label(IN_APP + "0/nameLabel"));
                Assert.Equal("Revival Charm Pack", Label(IN_APP + "1/nameLabel"));
                Assert.Equal("Treasure Coffer", Label(IN_APP + "7/nameLabel"));

                game.Run("click " + IN_APP + "0", "frames 2");
                Assert.Equal("Starter Pack", Label(CATALOG + "itemName"));
                // The Starter Pack's catalog lists its bundle items up to at least BundleItem4.
                Assert.True(GameRun.Active(SHOP + "inAppCatalogBundleItemsContainer/inAppCatalogItemsGrid/BundleItem4"));
                game.Run("click " + CATALOG + "actionButton", "frames 2");
                // Without a paid answer, the purchase reports failure, and Mon, the kusari and the
                // arrows are unchanged.
                Assert.Equal("The purchase was not completed.", Label(NOTICE));
                Assert.Equal(999999, Mon);
                Assert.Equal(0, Count(Pack, "A_Kusari"));
                Assert.Equal(arrows, Count(Pack, "M_Arrow"));
                // The input blocker is lifted again once the purchase has been answered.
                Assert.False(GameRun.Active(SHOP + "inputBlocker"));
            }
        }

        [Fact]
        public void APaidPurchaseGrantsItsProduct()
        {
            using (GameRun game = ShopOpen())
            {
                try
                {
                    // The flag is set only around the purchase clicks. The finally block clears it
                    // even when a command throws.
                    UnityPurchasing.StandInPurchasesPaid = true;
                    game.Run("click " + SHOP + "inAppButtonContainer", "frames 2", "click " + IN_APP + "0", "frames 2", "click " + CATALOG + "actionButton", "frames 2");
                }
                finally
                {
                    UnityPurchasing.StandInPurchasesPaid = false;
                }
                // The Starter Pack adds 10000 mon, a kusari and a Superior Katana.
                Assert.Equal(999999 + 10000, Mon);
                Assert.Equal(1, Count(Pack, "A_Kusari"));
                Assert.Equal(1, Count(Pack, "W_Katana_sup"));
                Assert.Equal("Purchase confirmed", Label(NOTICE));
                // The new total, 1009999, is written to the save file.
                Assert.Contains("<mon>1009999</mon>", game.SaveXml());
            }
        }
        [Fact]
        public void TheWorldMapStoreListsTheCoinPacksAndCloses()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The store opens from the world map, not from the smith.
                game.Run("click UIHudWindow/worldMapButton", "frames 2", "click UIWorldMapWindow/ButtonStore", "frames 2");
                Assert.Equal("Sack of Gold", Label("UIStoreWindow/Product0/labelName"));
                // Sack of Gold shows its mon amount without thousands separators.
                Assert.Equal("110000", Label("UIStoreWindow/Product0/labelMonQuantity"));
                Assert.Equal("Revival Charm Pack", Label("UIStoreWindow/LuckyCharms/labelName"));
                game.Run("click UIStoreWindow/ButtonClose", "frames 2");
                // ButtonClose deactivates the store window.
                Assert.False(GameRun.Active("UIStoreWindow"));
            }
        }
    }
}
