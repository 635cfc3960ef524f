/*
 * Every test continues from the god save into Akō Castle and taps scene objects by name, or walks
 * with held keys, then checks the results. The NPC's speech bubble, the loot that chests throw,
 * the pack slots, storage and the player's mon and ki are the checked results. Pack and Packed
 * read the player's backpack slots, where empty slots are null. Pick uses the lockpick through the
 * player sheet, and IconOf reads the sprite name of a smart object's icon. The storage test saves
 * through the debug window and restarts over the same data folder to show that stored items
 * persist.
 */
using System.Linq;
using SmartObjects;
using Player;
using Ui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Akō Castle's smart objects tapped (NPC, chests, storage, a bundle) and pickups walked over.</summary>
    public class InteractionTests
    {
        private const string BUBBLE = "UIHudWindow/simpleDialoguePanel/simpleDialoguePrefab(Clone)/simpleDialogueText";
        private const string LOOT = "DumbCollectableItem(Clone)";
        private const string SHEET = "UIPlayerSheetWindow/";
        private const string STORAGE = "UIPlayerStorageWindow/";

        /// <summary>
        /// The backpack's slot array, with null entries for empty slots.
        /// </summary>
        private static Item[] Pack
        {
            get { return PlayerController.Instance.GetComponent<Backpack>().Slots; }
        }

        /// <summary>
        /// True when any non-empty slot holds an item with that id.
        /// </summary>
        private static bool Packed(string id)
        {
            return Pack.Any(item => item != null && item.ItemData.Id == id);
        }

        [Fact]
        public void TappingTheMonkWalksToHimAndHisLinesShowInABubbleThenHisSecondLinesNextTime()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The tap walks the player to within 1 to 2 units of the monk, and his first line
                // shows.
                game.Run("tapon Npc_Monk", "wait 2");
                Assert.Equal("Welcome home to Ako, samurai.", GameRun.Find<UILabel>(BUBBLE).text);
                Assert.InRange(Vector3.Distance(PlayerController.Instance.transform.position, GameObject.Find("Npc_Monk").transform.position), 1f, 2f);
                // Lines change every two seconds, and after the last one the bubble is gone and
                // the interaction has ended.
                game.Run("wait 2");
                Assert.Equal("It is good to be back.", GameRun.Find<UILabel>(BUBBLE).text);
                game.Run("wait 2");
                Assert.False(GameRun.Active(BUBBLE));
                Assert.False(GameObject.Find("Npc_Monk").GetComponent<SmartObject>().IsInteracting());

                // A second tap brings the next set of lines.
                game.Run("tapon Npc_Monk", "wait 1");
                Assert.Equal("The lord awaits you in the keep.", GameRun.Find<UILabel>(BUBBLE).text);
            }
        }

        [Fact]
        public void AChestTappedOpensAndThrowsItsLootWhichTappedGoesToTheBackpack()
        {
            using (GameRun game = GameRun.Continue())
            {
                // The opened chest throws two loot items and takes no further interaction.
                game.Run("tapon Chest", "wait 4");
                Assert.Equal(2, Object.FindObjectsOfType<DumbCollectableItemComponent>().Length);
                Assert.False(GameObject.Find("Chest").GetComponent<SmartObject>().IsInteractionEnabled());
                // Each tap collects the loot item found by that name, so two taps empty the
                // ground.
                game.Run("tapon " + LOOT, "wait 2", "tapon " + LOOT, "wait 2");
                Assert.Empty(Object.FindObjectsOfType<DumbCollectableItemComponent>());
                Assert.True(Packed("C_Rice_Bushel"));
                Assert.True(Packed("A_Tatami"));
            }
        }

        [Fact]
        public void ALockedChestTakesNoTapAFailedPickSpendsTheLockpickAndASkilledPickUnlocksIt()
        {
            using (GameRun game = GameRun.Continue())
            {
                Assert.Equal("Icon_Chest_Locked", IconOf("LockedChest"));
                // Tapping the locked chest and then walking right for 0.6 seconds yields no loot;
                // the player stays 1 to 3 units away.
                game.Run("tapon LockedChest", "wait 3", "key D 0.6", "wait 1");
                Assert.Empty(Object.FindObjectsOfType<DumbCollectableItemComponent>());
                Assert.InRange(Vector3.Distance(PlayerController.Instance.transform.position, GameObject.Find("LockedChest").transform.position), 1f, 3f);

                // A skill of -50 gives a 0% chance, so the pick fails but still spends a lockpick,
                // leaving 2 of the stack in Pack[3].
                PlayerComponent.Instance.SkillPickLock = -50;
                Assert.Equal("You failed to unlock, chances are: 0%", Pick(game));
                Assert.Equal(2, Pack[3].ItemData.Quantity);
                Assert.Equal("Icon_Chest_Locked", IconOf("LockedChest"));

                // A skill of 150 makes the pick succeed; it takes another lockpick, and the icon
                // changes to the unlocked one.
                PlayerComponent.Instance.SkillPickLock = 150;
                Pick(game);
                Assert.Equal(1, Pack[3].ItemData.Quantity);
                Assert.Equal("Icon_Chest", IconOf("LockedChest"));
                // The unlocked chest now opens and throws its single loot item.
                game.Run("tapon LockedChest", "wait 4");
                Assert.Single(Object.FindObjectsOfType<DumbCollectableItemComponent>());
            }
        }

        // Uses the third-pack-slot lockpick from the player sheet, then closes it.
        private static string Pick(GameRun game)
        {
            game.Run("click UIHudWindow/buttonPlayerSheetCollider", "frames 2", "click " + SHEET + "itemSlotGrid/B3",
                "click UIItemDescriptionWindow/playersheetButtonsContainer/useButton", "frames 2");
            // The result is read right after the use and before the sheet and the centre
            // notification are closed.
            string notification = GameRun.Find<UILabel>("UINotifyWindow/topNotificationLabel").text;
            game.Run("click " + SHEET + "closeButton", "click UINotifyWindow/centerNotificationContainer/ButtonOK", "wait 1");
            return notification;
        }

        private static string IconOf(string name)
        {
            // SceneBuilder.Get reaches the icon and its sprite by member name, and the sprite name
            // tells a locked chest from an open one.
            UISmartObjectIcon icon = (UISmartObjectIcon)SceneBuilder.Get(GameObject.Find(name).GetComponent<SmartObject>(), "uiSmartObjectIcon");
            return ((UISprite)SceneBuilder.Get(icon, "iconSprite")).spriteName;
        }

        [Fact]
        public void TheStorageChestOpensItsWindowAndADraggedItemIsStoredThroughARestartThenDraggedBack()
        {
            using (GameRun game = GameRun.Continue())
            {
                game.Run("tapon StorageChest", "wait 3");
                Assert.True(GameRun.Active("UIPlayerStorageWindow"));
                // The storage window stops time while it is open, and closing it restores a scale
                // of 1.
                Assert.Equal(0f, Time.timeScale);
                // The first item listed on the player's side is the one dragged below.
                string first = PlayerController.Instance.GetComponent<EquipmentManager>().GenerateItemsDesk(null, false)[0].ItemData.Id;
                // Let go over nothing, the item goes back to its slot, from where it can be stored.
                game.Run("drag " + STORAGE + "interactorScrollView/interactorItemsGrid/StorageSlot(Clone) 20 700",
                    "drag " + STORAGE + "interactorScrollView/interactorItemsGrid/StorageSlot(Clone) storeArea");
                Assert.Contains(PlayerStorageDataManager.Instance.Backpack.Slots, item => item != null && item.ItemData.Id == first);
                game.Run("click " + STORAGE + "ButtonClose", "wait 1");
                Assert.False(GameRun.Active("UIPlayerStorageWindow"));
                Assert.Equal(1f, Time.timeScale);
                // The save goes through the debug window, so the restart loads the stored item
                // from the save file.
                game.Run("click UIHudWindow/buttonHackCollider", "click UIDebugWindow/OnSaveClick", "click UIHudWindow/buttonHackCollider");

                game.Restart();
                game.Run("wait 5", "click UIMainMenuWindow/goButtonContinue", "wait 3", "tapon StorageChest", "wait 3");
                Assert.Contains(PlayerStorageDataManager.Instance.Backpack.Slots, item => item != null && item.ItemData.Id == first);
                // After the restart the item is still in storage and not in the pack; dragging it
                // to carryArea moves it back.
                Assert.False(Packed(first));
                game.Run("drag " + STORAGE + "storageScrollView/storageItemsGrid/StorageSlot(Clone) carryArea");
                Assert.DoesNotContain(PlayerStorageDataManager.Instance.Backpack.Slots, item => item != null && item.ItemData.Id == first);
                Assert.True(Packed(first));
            }
        }

        [Fact]
        public void TappingTheRiceBundleGivesItsRiceAndItIsGone()
        {
            using (GameRun game = GameRun.Continue())
            {
                game.Run("tapon RiceBundle", "wait 3");
                Assert.True(Packed("C_Rice_Bushel"));
                Assert.False(GameRun.Active("RiceBundle"));
            }
        }

        [Fact]
        public void WalkingOverCoinsAddsMonAndOverAKiOrbAddsKi()
        {
            using (GameRun game = GameRun.Continue())
            {
                PlayerComponent player = PlayerComponent.Instance;
                int mon = player.GetMon();
                // Walking down for one second crosses Mon0, which adds 75 mon and is gone.
                game.Run("key S 1", "wait 2");
                Assert.Equal(mon + 75, player.GetMon());
                Assert.False(GameRun.Active("Mon0"));

                // Ki is set to 10 first, so reaching 30 (to one decimal place) after crossing the
                // orb shows that it adds 20.
                player.SetKi(10f);
                game.Run("key D 1.5", "wait 2");
                Assert.Equal(30f, player.GetKi(), 1);
                Assert.False(GameRun.Active("KiOrb"));
            }
        }
    }
}
