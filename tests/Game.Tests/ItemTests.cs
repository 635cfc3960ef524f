/*
 * Drives the player sheet through scripted GameRun input and checks the inventory model against
 * the UI widgets that mirror it. Each test opens a fresh run with SheetOpen and sends click and
 * drag commands to scene object paths built from the path constants. It then reads slot arrays
 * through Equipped and Pack and widget text through Label. Commands are followed by a short frame
 * wait so the sheet can refresh before the asserts. Two tests edit the save XML as text before
 * starting, one to bring a weapon near breaking and one to unlock a skill.
 */
using System.Collections;
using System.Linq;
using KiPowers;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Items used, equipped, dropped and broken, and points spent, on the player sheet opened from the HUD.</summary>
    public class ItemTests
    {
        /// <summary>
        /// These are scene object path prefixes, and slot names are completed by appending an
        /// index: PACK + "5" names backpack slot B5, and EQUIPPED + "4" names equipment slot E4.
        /// </summary>
        private const string SHEET = "UIPlayerSheetWindow/";
        private const string PACK = SHEET + "itemSlotGrid/B";
        private const string EQUIPPED = SHEET + "Equipment/E";
        private const string BUTTONS = "UIItemDescriptionWindow/playersheetButtonsContainer/";
        /// <summary>
        /// The icon is looked up only after the sheet is closed and an item lies on the ground,
        /// where the drop test checks where it is drawn and clicks it to pick the item up.
        /// </summary>
        private const string ICON = "UIHudWindow/container3dItemIcons/Ui3dItemIcon(Clone)";

        /// <summary>Akō Castle over the god save (katana, bow, coif, kusari, pack on; arrows, charms, potions, lockpicks), sheet open.</summary>
        private static GameRun SheetOpen(string save = null)
        {
            // With no argument the run starts from the save the summary describes; the tests that
            // pass text hand in an edited copy of GameRun.GodSave.
            GameRun game = GameRun.Continue(save);
            // Two frames let the sheet window open and lay out its slots before tests query them.
            game.Run("click UIHudWindow/buttonPlayerSheetCollider", "frames 2");
            return game;
        }

        /// <summary>
        /// Both properties read the player's components again on every access, so asserts see the
        /// slot state left by the latest command.
        /// </summary>
        private static Item[] Equipped
        {
            get { return PlayerController.Instance.GetComponent<EquipmentManager>().Slots; }
        }

        private static Item[] Pack
        {
            get { return PlayerController.Instance.GetComponent<Backpack>().Slots; }
        }

        /// <summary>
        /// Returns the current text of the UILabel found at the given scene path.
        /// </summary>
        private static string Label(string path)
        {
            return GameRun.Find<UILabel>(path).text;
        }

        [Fact]
        public void TheSheetOpensFromTheHudAndDraggingAnArmorOffAndOnUndoesAndRedoesItsEffect()
        {
            using (GameRun game = SheetOpen())
            {
                PlayerComponent player = PlayerComponent.Instance;
                Assert.True(PlayerSheetManager.Instance.IsPlayerSheetOpen());
                // The capacity label pairs used slots with the pack's size, 4 of 20 in this save.
                Assert.Equal("4/20", Label(SHEET + "backpackCapacityLabel"));
                Assert.Equal("A_Kusari", GameRun.Find<UISprite>(EQUIPPED + "4/sprite").spriteName);
                // Toughness is a float, so it is compared to three decimal places.
                Assert.Equal(1.2f, player.Toughness, 3);
                Assert.Equal(33, player.BaseDefense);

                // Dragging equipment slot 4 onto empty pack slot 5 unequips the kusari. Toughness
                // drops from 1.2 to 1 and base defense from 33 to 28, so the armor added 0.2 and
                // 5.
                game.Run("drag " + EQUIPPED + "4 " + PACK + "5", "frames 2");
                Assert.Null(Equipped[4]);
                Assert.Equal("A_Kusari", Pack[5].ItemData.Id);
                Assert.Equal("A_Kusari", GameRun.Find<UISprite>(PACK + "5/sprite").spriteName);
                Assert.Equal(1f, player.Toughness, 3);
                Assert.Equal(28, player.BaseDefense);

                // Dragging it back restores the toughness bonus, which shows that unequipping and
                // equipping undo each other.
                game.Run("drag " + PACK + "5 " + EQUIPPED + "4", "frames 2");
                Assert.Equal("A_Kusari", Equipped[4].ItemData.Id);
                Assert.Null(Pack[5]);
                Assert.Equal(1.2f, player.Toughness, 3);

                game.Run("click " + SHEET + "closeButton", "frames 2");
                Assert.False(PlayerSheetManager.Instance.IsPlayerSheetOpen());
            }
        }

        [Fact]
        public void AnItemDraggedOntoASlotThatCannotHoldItStaysAndTheSheetSaysSo()
        {
            using (GameRun game = SheetOpen())
            {
                // Pack slot 2 holds a potion and equipment slot 3 holds the tatami armor; the drop
                // onto a slot that cannot hold the potion leaves both where they were instead of
                // swapping them.
                game.Run("drag " + PACK + "2 " + EQUIPPED + "3", "frames 2");
                Assert.Equal("C_Potion_Heal", Pack[2].ItemData.Id);
                Assert.Equal("A_Tatami", Equipped[3].ItemData.Id);
                Assert.Equal("This item can't be equipped here", Label("UINotifyWindow/centerNotificationLabel"));
            }
        }

        [Fact]
        public void DrinkingAPotionFromItsDescriptionHealsAndSpendsOne()
        {
            using (GameRun game = SheetOpen())
            {
                // Health is lowered first so that the heal can be seen; from 40 the check allows
                // 90 to 91, a gain of about 50.
                PlayerComponent.Instance.SetHealth(40f);
                // Clicking a pack slot opens the description window, whose button row holds the
                // use button clicked next.
                game.Run("click " + PACK + "2", "frames 2");
                Assert.Equal("Healing Potion", Label("UIItemDescriptionWindow/itemName"));
                Assert.Equal("Drink", Label("UIItemDescriptionWindow/useButtonLabel"));
                game.Run("click " + BUTTONS + "useButton", "frames 2");
                Assert.InRange(PlayerComponent.Instance.GetHealth(), 90f, 91f);
                // One drink takes the stack to 4, and the description's quantity label follows the
                // stack.
                Assert.Equal(4, Pack[2].ItemData.Quantity);
                Assert.Equal("4", Label("UIItemDescriptionWindow/itemQuantityOurDurabilityLabel"));
            }
        }

        [Fact]
        public void ALockpickUsedWithNoLockInReachIsKept()
        {
            using (GameRun game = SheetOpen())
            {
                // One Run sends three commands: open the lockpick's description, press use, then
                // wait for the notice.
                game.Run("click " + PACK + "3", "click " + BUTTONS + "useButton", "frames 2");
                // The stack stays at 3 because no lock was in reach to use it on.
                Assert.Equal(3, Pack[3].ItemData.Quantity);
                Assert.Equal("No lock found in your reach", Label("UINotifyWindow/topNotificationLabel"));
            }
        }

        [Fact]
        public void DroppingAnItemLeavesItOnTheGroundBesideThePlayer()
        {
            using (GameRun game = SheetOpen())
            {
                // The reference is kept so the same object can be matched on the ground and again
                // back in the pack.
                Item lockpick = Pack[3];
                game.Run("click " + PACK + "3", "click " + BUTTONS + "ButtonDrop", "frames 2");
                Assert.Null(Pack[3]);
                // Dropping clears the owner, and picking the item up sets the owner back to the
                // player's game object.
                Assert.Null(lockpick.Owner);
                // Single fails unless exactly one collectable is in the scene, so the drop must
                // spawn one and only one.
                DumbCollectableItemComponent dropped = Object.FindObjectsOfType<DumbCollectableItemComponent>().Single();
                Assert.Same(lockpick, dropped.TheRealItem);
                // The item lands between 0.01 and 2.01 units from the player, so not on the
                // player's own spot.
                Assert.InRange(Vector3.Distance(dropped.transform.position, PlayerController.Instance.transform.position), 0.01f, 2.01f);
                Assert.False(GameRun.Active("UIItemDescriptionWindow"));
                game.Run("click " + SHEET + "closeButton", "frames 2");
                // With the sheet closed, the 3D item icon must be drawn on screen at the dropped
                // item's position.
                GameRun.AssertOnScreenAt(ICON, dropped.transform.position);
                // Clicking the icon picks the item up; two seconds give the pickup time to finish
                // and the ground object time to go away.
                game.Run("click " + ICON, "wait 2");
                Assert.Contains(lockpick, Pack);
                Assert.Same(PlayerController.Instance.gameObject, lockpick.Owner);
                Assert.Empty(Object.FindObjectsOfType<DumbCollectableItemComponent>());
            }
        }

        [Fact]
        public void AWeaponWornDownToNothingBreaksAndTheSheetShowsItBroken()
        {
            // The save is edited as text: the first full durability tag after the katana's id is
            // replaced, so only that weapon starts at 0.01.
            string save = GameRun.GodSave;
            int katana = save.IndexOf("<Id>W_Katana_sup</Id>");
            int percent = save.IndexOf("<PercentOfDurability>1</PercentOfDurability>", katana);
            // Substring(percent + 44) resumes after the replaced tag, because
            // "<PercentOfDurability>1</PercentOfDurability>" is 21 + 1 + 22 = 44 characters.
            save = save.Substring(0, percent) + "<PercentOfDurability>0.01</PercentOfDurability>" + save.Substring(percent + 44);
            using (GameRun game = SheetOpen(save))
            {
                // The sheet is closed so that the weapon is handled from the HUD and the push
                // notification can show.
                game.Run("click " + SHEET + "closeButton", "frames 2");
                WeaponBase weapon = PlayerComponent.Instance.PrimaryWeapon;
                Assert.False(weapon.IsBroken());
                // One point of durability damage takes 0.01 down to nothing.
                weapon.DealDurabilityDamage(1);
                game.Run("frames 2");
                Assert.True(weapon.IsBroken());
                Assert.Equal("Weapon Broken!", Label("UINotifyWindow/uiSimplePushNotification/notificationLabel"));
                // It breaks once: a blow to the broken weapon tells nothing more.
                weapon.DealDurabilityDamage(1);
                // The notify manager's queue field is read by name through SceneBuilder.Get; a
                // single entry means the second blow queued no second notice.
                Assert.Single((IList)SceneBuilder.Get(NotifyManager.Instance, "simplePushNotificationQueue"));

                // Reopening the sheet and clicking weapon slot 0 shows the broken overlay and a
                // durability of 0/100.
                game.Run("click UIHudWindow/buttonPlayerSheetCollider", "frames 2", "click " + EQUIPPED + "0", "frames 2");
                Assert.True(GameRun.Active(EQUIPPED + "0/brokenSprite"));
                Assert.Equal("0/100", Label("UIItemDescriptionWindow/itemQuantityOurDurabilityLabel"));
            }
        }

        [Fact]
        public void SpendingAPowerPointLearnsAKiPowerAndASkillPointImprovesAnUnlockedSkill()
        {
            // Inserting a RootSkills element just before the closing root tag unlocks Swimming
            // only, so QuickDraw stays locked for the last check.
            string save = GameRun.GodSave.Replace("</RootData>", "<RootSkills><UnlockedSkills>Swimming</UnlockedSkills></RootSkills></RootData>");
            using (GameRun game = SheetOpen(save))
            {
                PlayerComponent player = PlayerComponent.Instance;
                // Clicking ki power slot K1 opens its description, which names Fox Wits and offers
                // to learn it.
                game.Run("click " + SHEET + "kiPowerGrid/K1", "frames 2");
                Assert.Equal("Fox Wits", Label("UIKiPowersDescriptionWindow/kiPowerName"));
                Assert.Equal("Learn Power", Label("UIKiPowersDescriptionWindow/kipowerAssignPointsLabel"));
                // Assigning the point learns the power at level 1, and selecting it puts it in the
                // first equipped ki power slot.
                game.Run("click UIKiPowersDescriptionWindow/buttonAssignPoints", "click UIKiPowersDescriptionWindow/buttonSelectKiPower", "frames 2");
                // One power point spent leaves 49.
                Assert.Equal(49, player.PowerPoints);
                Assert.Equal(1, player.MyKiPowersDictionary[KiPowerBase.IdEnum.FoxWits]);
                Assert.Equal(KiPowerBase.IdEnum.FoxWits, PlayerSheetManager.Instance.EquipedKiPowerIds[0]);

                game.Run("click UIKiPowersDescriptionWindow/ButtonClose", "click " + SHEET + "skillGrid/Skill_Swimming", "frames 2");
                Assert.Equal("Learn Skill", Label("UISkillsDescriptionWindow/skillAssignPointsLabel"));
                game.Run("click UISkillsDescriptionWindow/buttonAssignPoints", "frames 2");
                // Learning Swimming spends one skill point, sets the skill to 1 and turns the
                // label from Learn Skill to Improve Skill.
                Assert.Equal(49, player.SkillPoints);
                Assert.Equal(1, player.Swimming);
                Assert.Equal("Improve Skill", Label("UISkillsDescriptionWindow/skillAssignPointsLabel"));

                // QuickDraw is not unlocked, so the assignment is refused: skill points stay at 49
                // and the center notice explains why.
                game.Run("click UISkillsDescriptionWindow/ButtonClose", "click " + SHEET + "skillGrid/Skill_QuickDraw", "click UISkillsDescriptionWindow/buttonAssignPoints", "frames 2");
                Assert.Equal(49, player.SkillPoints);
                Assert.Equal("You haven't unlocked this skill!", Label("UINotifyWindow/centerNotificationLabel"));
            }
        }
    }
}
