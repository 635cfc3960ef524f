// The items part of the scenes: item and projectile prefabs, presets, Ki power and skill data, and the player sheet windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using KiPowers;
using Ui;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static readonly string[] DailyRewardItems = { "C_Mon_Pouch", "C_Potion_Heal", "M_Arrow", "K_Lockpick", "C_Potion_Heal", "A_Tatami", "C_Charm_Ressurect" };

        /// <summary>ItemsManager's inspector: item prefabs per PrefabId, dropped-item prefab, daily preset, and a ProjectilesManager's "Arrow".</summary>
        static partial void ItemPrefabs(SceneBuilder scene, ItemsManager items)
        {
            // Every template in this method goes under one inactive holder, so the arrow and the
            // item prefabs never run their own components in the level itself.
            Transform holder = Prefabs(scene, items.transform);
            // The manager's list object is filled in place. Casting it to the non-generic IList
            // lets entries of a non-public type, created by reflection, be added without naming
            // that type.
            IList prefabs = (IList)SceneBuilder.Get(items, "itemsMatrixPrefabsList");
            // The nested type is not public, so the lookup needs BindingFlags.NonPublic. If the
            // name does not match, GetNestedType returns null and the Activator.CreateInstance
            // below throws.
            Type prefabData = typeof(ItemsManager).GetNestedType("InspectorPrefabData", BindingFlags.NonPublic);
            // Only these five PrefabIds get an entry and a template. Any other id has no prefab in
            // the list.
            foreach (ItemData.PrefabIdEnum id in new[] { ItemData.PrefabIdEnum.Weapon_Melee_2hSlash, ItemData.PrefabIdEnum.Weapon_Ranged,
                ItemData.PrefabIdEnum.Item_Normal, ItemData.PrefabIdEnum.Item_Armor, ItemData.PrefabIdEnum.Item_ExtraSlots })
            {
                // Each id gets a fresh entry. Both fields are set before the Add, so the entry in
                // the list holds them even if the nested type is a value type.
                object data = Activator.CreateInstance(prefabData);
                SceneBuilder.Set(data, "prefabId", id);
                SceneBuilder.Set(data, "prefabObject", ItemPrefab(scene, holder, id));
                prefabs.Add(data);
            }

            // This is the template for an item dropped in the world. Its icon distance is 10
            // units.
            GameObject dumb = scene.Object("DumbCollectableItem", holder, typeof(DumbCollectableItemComponent));
            SceneBuilder.Set(dumb.GetComponent<DumbCollectableItemComponent>(), "distanceToShowIcon", 10f);
            SceneBuilder.Set(items, "dumbCollectableItemPrefab", dumb);

            // There is one daily preset, for the rank-0 id. It holds only the fixed items, and its
            // elements array is empty rather than null, so code looping over elements sees zero
            // entries.
            PresetData daily = new PresetData();
            daily.dailyRewardPresetId = DailyRewardPresetIdEnum.DailyReward_rank_0_ashigaru;
            daily.fixedItems = DailyRewardItems;
            daily.elements = new PresetDataElement[0];
            SceneBuilder.Set(items, "dailyRewardPresets", new[] { daily });

            // The arrow is registered only when a ProjectilesManager sits on the same GameObject
            // as the ItemsManager. Otherwise projectiles are left untouched.
            ProjectilesManager projectiles = items.GetComponent<ProjectilesManager>();
            if (projectiles != null)
            {
                // Gravity is off so the arrow's path comes only from the velocity it is given. The
                // collider is a trigger, so hits are reported as overlaps and there is no physical
                // bounce.
                GameObject arrow = scene.Object("Arrow", holder, typeof(Rigidbody), typeof(CapsuleCollider), typeof(LongRangeProjectile));
                arrow.GetComponent<Rigidbody>().useGravity = false;
                arrow.GetComponent<CapsuleCollider>().isTrigger = true;
                // Array.CreateInstance makes an array typed to the non-public struct, which the
                // field can hold. A plain object[] would not match the field's type.
                Type register = typeof(ProjectilesManager).GetNestedType("ProjectileRegisterStruct", BindingFlags.NonPublic);
                Array registers = Array.CreateInstance(register, 1);
                object entry = Activator.CreateInstance(register);
                SceneBuilder.Set(entry, "id", "Arrow");
                SceneBuilder.Set(entry, "prefab", arrow);
                // The entry's id and prefab are set before SetValue, so slot 0 receives a filled
                // element even if the element type is copied on store.
                registers.SetValue(entry, 0);
                SceneBuilder.Set(projectiles, "projectilesRegister", registers);
            }
        }

        /// <summary>One item prefab: the Item (with ItemData) and what its kind adds, as the prefab assets hold them.</summary>
        private static GameObject ItemPrefab(SceneBuilder scene, Transform holder, ItemData.PrefabIdEnum id)
        {
            // The template is named after its enum value, for example "Weapon_Ranged". Every kind
            // starts from a bare Item.
            GameObject prefab = scene.Object(id.ToString(), holder, typeof(Item));
            Item item = prefab.GetComponent<Item>();
            switch (id)
            {
                case ItemData.PrefabIdEnum.Weapon_Melee_2hSlash:
                case ItemData.PrefabIdEnum.Weapon_Ranged:
                    // Weapon_Ranged gets a LongRangeWeapon and the 2hSlash id gets a MeleeWeapon.
                    // Both weapons get one "Graphic" child, which becomes the only entry in
                    // graphicObjects.
                    WeaponBase weapon = (WeaponBase)prefab.AddComponent(id == ItemData.PrefabIdEnum.Weapon_Ranged ? typeof(LongRangeWeapon) : typeof(MeleeWeapon));
                    GameObject graphic = scene.Object("Graphic", prefab.transform, typeof(MeshRenderer), typeof(WeaponGraphicController));
                    SceneBuilder.Set(weapon, "graphicObjects", new[] { graphic.GetComponent<WeaponGraphicController>() });
                    break;
                case ItemData.PrefabIdEnum.Item_Normal:
                    // The field name generaUse is used as it stands. Only Item_Normal sets it to
                    // true.
                    SceneBuilder.Set(item, "generaUse", true);
                    break;
                case ItemData.PrefabIdEnum.Item_Armor:
                    // Armour does its effect and wears on the character wearing it: a level's player; an emulated inventory only holds it.
                    if (scene.Find<PlayerComponent>() != null)
                    {
                        prefab.AddComponent<Armor>();
                    }
                    break;
                case ItemData.PrefabIdEnum.Item_ExtraSlots:
                    // Item_ExtraSlots always gets its component, whatever the scene holds.
                    prefab.AddComponent<ExtraSlots>();
                    break;
            }
            // An id without a case in the switch gets back a prefab carrying only Item.
            return prefab;
        }

        /// <summary>An inactive holder for prefab templates: copies of its children wake when instantiated.</summary>
        private static Transform Prefabs(SceneBuilder scene, Transform parent)
        {
            // The holder is deactivated before any child is added. Components added under an
            // object that is inactive in the hierarchy do not get Awake, Start or Update in place.
            // Each child's own active flag stays true, so an instantiated copy under an active
            // parent runs.
            GameObject holder = scene.Object("Prefabs", parent);
            holder.SetActive(false);
            return holder.transform;
        }

        /// <summary>The HUD's prefab of a dropped item's icon: it follows the item on screen and, tapped, sends the player for it.</summary>
        internal static GameObject ItemIconPrefab(SceneBuilder scene, Transform hud)
        {
            // Each call makes a new inactive "Prefabs" holder under the HUD. The widget, the
            // follow behaviour and the icon logic all sit on one object.
            GameObject icon = scene.Object("Ui3dItemIcon", Prefabs(scene, hud), typeof(UIWidget), typeof(UIFollowTargetCustom), typeof(UI3dItemIcon));
            // The template's follow component starts disabled, so it does not track anything
            // before the icon is given a target.
            icon.GetComponent<UIFollowTargetCustom>().enabled = false;
            SceneBuilder.Button(icon, icon.GetComponent<UI3dItemIcon>(), "GotClicked");
            return icon;
        }

        /// <summary>KiPowersManager's inspector: the eight Ki power prefabs with their per-level data.</summary>
        internal static void KiPowerPrefabs(SceneBuilder scene, KiPowersManager manager)
        {
            Transform holder = Prefabs(scene, manager.transform);
            // These per-level tables each have five entries, against the six levelDescription
            // texts that include "Not learnt.". The same array objects are handed to several
            // powers, and boost is passed twice to Falling Leaves.
            float[] duration = { 10f, 12f, 14f, 16f, 18f };
            float[] boost = { 1.2f, 1.3f, 1.4f, 1.5f, 1.6f };
            int[] threshold = { 20, 30, 40, 50, 60 };
            // Each row holds the component type, the display name and the description, followed by
            // pairs of a field name and its value. For example, Falling Leaves has nine cells,
            // which give the pairs at indices 3/4, 5/6 and 7/8.
            object[][] powers =
            {
                new object[] { typeof(FallingLeafs), "Falling Leaves", "Strike and move as fast as falling leaves.", "duration", duration, "attackSpeedMultiplier", boost, "moveSpeedMultiplier", boost },
                new object[] { typeof(FoxWits), "Fox Wits", "Block every attack for a while.", "duration", duration, "defencePowerMultiplier", boost },
                new object[] { typeof(KoiStrenght), "Koi Strength", "The strength of the koi doubles your blows.", "duration", duration, "attackPowerMultiplier", boost },
                new object[] { typeof(NoMind), "No Mind", "An empty mind sees every blow coming.", "duration", duration, "defencePowerMultiplier", boost },
                new object[] { typeof(StrikeDown), "Strike Down", "Weakened foes fall with one blow.", "duration", duration, "enemiesKiThreshold", threshold },
                new object[] { typeof(WarShout), "War Shout", "A shout that breaks the weak spirited.", "duration", duration, "enemiesKiThreshold", threshold,
                    "timeToTurnOnHitTrigger", 0.5f, "timeToStopKiPower", 1.5f },
                new object[] { typeof(WindOfDeath), "Wind of Death", "A gust of Ki throws foes back.", "knockBack", new[] { 3, 4, 5, 6, 7 },
                    "timeToTurnOnHitTrigger", 0.3f, "timeToTurnOffHitTrigger", 0.8f, "timeToDestroyKiPower", 2f },
                new object[] { typeof(Executioner), "Executioner", "Critical blows come easier and cut deeper.", "duration", duration,
                    "criticalRangeSubtract", new[] { 1, 2, 3, 4, 5 }, "criticalFactorMultiplier", boost },
            };
            List<object> setup = new List<object>();
            // The inspector entry type is non-public and looked up by name, like the item and
            // projectile entries above.
            Type inspector = typeof(KiPowersManager).GetNestedType("KiPowerInspectorStruct", BindingFlags.NonPublic);
            foreach (object[] power in powers)
            {
                Type type = (Type)power[0];
                // Each power is a GameObject named after its class and carrying that class as its
                // component, for example "WarShout".
                KiPowerBase prefab = (KiPowerBase)scene.Object(type.Name, holder, type).GetComponent(type);
                // The enum member is found by the class name, exactly and case-sensitively. A
                // class without a matching IdEnum member makes Enum.Parse throw ArgumentException.
                KiPowerBase.IdEnum id = (KiPowerBase.IdEnum)Enum.Parse(typeof(KiPowerBase.IdEnum), type.Name);
                SceneBuilder.Set(prefab, "id", id);
                SceneBuilder.Set(prefab, "kiPowerName", power[1]);
                SceneBuilder.Set(prefab, "description", power[2]);
                // The texts start at "Not learnt." and then name the five levels, one more entry
                // than the five-long per-level arrays.
                SceneBuilder.Set(prefab, "levelDescription", new[] { "Not learnt.", "Level 1", "Level 2", "Level 3", "Level 4", "Level 5" });
                SceneBuilder.Set(prefab, "activeSpriteName", "KiPower_" + type.Name);
                SceneBuilder.Set(prefab, "inactiveSpriteName", "KiPower_" + type.Name + "_Off");
                // Every power shares the same price, upgrade costs, Ki costs and damage table.
                // Only the row-specific fields set below differ.
                SceneBuilder.Set(prefab, "price", 1);
                SceneBuilder.Set(prefab, "upgradePrice", new[] { 1, 1, 2, 2, 3 });
                SceneBuilder.Set(prefab, "kiCost", new[] { 20, 25, 30, 35, 40 });
                SceneBuilder.Set(prefab, "damage", new[] { 20f, 30f, 40f, 50f, 60f });
                // The loop starts at 3 and steps by 2 over the pairs. A row with an odd number of
                // trailing cells would read past its end at i + 1 and throw.
                for (int i = 3; i < power.Length; i += 2)
                {
                    SceneBuilder.Set(prefab, (string)power[i], power[i + 1]);
                }
                // DeclaredOnly limits the scan to non-public instance fields of the concrete power
                // class, not its base. Each TweenAlphaComponent field gets its own child, named
                // after the field, with a MeshRenderer.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType == typeof(TweenAlphaComponent))
                    {
                        field.SetValue(prefab, scene.Object(field.Name, prefab.transform, typeof(MeshRenderer), typeof(TweenAlphaComponent)).GetComponent<TweenAlphaComponent>());
                    }
                }
                // Only these two rows carry hit-trigger timings. Each gets a child sphere trigger
                // of radius 4 that points back to its own prefab.
                if (type == typeof(WarShout) || type == typeof(WindOfDeath))
                {
                    GameObject trigger = scene.Object("HitTrigger", prefab.transform, typeof(SphereCollider), typeof(KiPowerHitTrigger));
                    trigger.GetComponent<SphereCollider>().isTrigger = true;
                    trigger.GetComponent<SphereCollider>().radius = 4f;
                    SceneBuilder.Set(trigger.GetComponent<KiPowerHitTrigger>(), "kiPower", prefab);
                }
                object entry = Activator.CreateInstance(inspector);
                SceneBuilder.Set(entry, "id", id);
                SceneBuilder.Set(entry, "prefab", prefab);
                setup.Add(entry);
            }
            // The entries sit in a List<object>, so they are copied into an array typed to the
            // inspector struct, one per row. With the eight rows this gives eight elements, in row
            // order.
            Array array = Array.CreateInstance(inspector, setup.Count);
            for (int i = 0; i < setup.Count; i++)
            {
                array.SetValue(setup[i], i);
            }
            SceneBuilder.Set(manager, "kiPowersSetup", array);
        }

        /// <summary>SkillsManager's inspector: the five skills with prices and per-level values.</summary>
        internal static void SkillsData(SkillsManager manager)
        {
            // Each row holds the id, the name, the description and three per-level custom values.
            // The three values match maxLevel 3 and the three upgrade prices.
            object[][] skills =
            {
                new object[] { SkillData.IdEnum.DeflectArrows, "Deflect Arrows", "Block arrows with the blade.", new[] { 1f, 2f, 3f } },
                new object[] { SkillData.IdEnum.QuickDraw, "Quick Draw", "Strike as the blade leaves its sheath.", new[] { 1f, 2f, 3f } },
                new object[] { SkillData.IdEnum.Swimming, "Swimming", "Stay longer in the water.", new[] { 5f, 10f, 15f } },
                new object[] { SkillData.IdEnum.Lightfooted, "Lightfooted", "Walk faster.", new[] { 1.1f, 1.2f, 1.3f } },
                new object[] { SkillData.IdEnum.NimbleLegs, "Nimble Legs", "Dodge more nimbly.", new[] { 1f, 2f, 3f } },
            };
            List<SkillData> setup = new List<SkillData>();
            foreach (object[] skill in skills)
            {
                // SkillData is a plain object built with new and filled through SceneBuilder.Set,
                // not a component on the scene.
                SkillData data = new SkillData();
                SceneBuilder.Set(data, "id", skill[0]);
                SceneBuilder.Set(data, "name", skill[1]);
                SceneBuilder.Set(data, "description", skill[2]);
                SceneBuilder.Set(data, "levelDescription", new[] { "Not learnt.", "Level 1", "Level 2", "Level 3" });
                // Concatenating the boxed enum uses its ToString, so Swimming gives
                // "Skill_Swimming" and "Skill_Swimming_Off".
                SceneBuilder.Set(data, "activeSpriteName", "Skill_" + skill[0]);
                SceneBuilder.Set(data, "inactiveSpriteName", "Skill_" + skill[0] + "_Off");
                SceneBuilder.Set(data, "price", 1);
                SceneBuilder.Set(data, "upgradePrice", new[] { 1, 1, 2 });
                SceneBuilder.Set(data, "maxLevel", 3);
                SceneBuilder.Set(data, "levelCustomValue", skill[3]);
                setup.Add(data);
            }
            // Skills are stored in row order, not in enum order.
            SceneBuilder.Set(manager, "skillsSetup", setup.ToArray());
        }

        /// <summary>The player sheet with its item, Ki power and skill slots, and the item, Ki power and skill description windows.</summary>
        static partial void PlayerSheetWindows(SceneBuilder scene, UIManager ui)
        {
            UIPlayerSheetWindow sheet = scene.Window<UIPlayerSheetWindow>(ui, UIEnumIdentifier.UIPlayerSheetWindow);
            SceneBuilder.Button(sheet, "closeButton", "OnCloseButtonClick");
            SheetButtons(scene, sheet);
            // The same three slot types are allowed for all three item move lists. Each field gets
            // its own List built from the array, so changing one list leaves the others as they
            // are.
            UIPlayerSheetWindow.PlayerSheetSlotTypeEnum[] items = { UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.B,
                UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.E, UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.D };
            SceneBuilder.Set(sheet, "itemSlotMovePossibilities", new List<UIPlayerSheetWindow.PlayerSheetSlotTypeEnum>(items));
            SceneBuilder.Set(sheet, "itemEquipSlotMovePossibilities", new List<UIPlayerSheetWindow.PlayerSheetSlotTypeEnum>(items));
            SceneBuilder.Set(sheet, "itemReadyMovePossibilities", new List<UIPlayerSheetWindow.PlayerSheetSlotTypeEnum>(items));
            // Both Ki power lists allow only the R slot type.
            SceneBuilder.Set(sheet, "kiPowerMovePossibilities", new List<UIPlayerSheetWindow.PlayerSheetSlotTypeEnum> { UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.R });
            SceneBuilder.Set(sheet, "kiPowerReadyMovePossibilities", new List<UIPlayerSheetWindow.PlayerSheetSlotTypeEnum> { UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.R });

            // The grid is read back from the sheet, so the window must already hold it. A null
            // grid would throw on .transform.
            Transform grid = ((UIGrid)SceneBuilder.Get(sheet, "itemSlotGrid")).transform;
            // The item slot count is taken from backgrounds.Length, so the 20 backgrounds and the
            // 20 B slots stay equal if the size changes.
            GameObject[] backgrounds = new GameObject[20];
            for (int i = 0; i < backgrounds.Length; i++)
            {
                backgrounds[i] = scene.Object("SlotBackground" + i, grid, typeof(UISprite));
            }
            SceneBuilder.Set(sheet, "itemSlotBackground", backgrounds);
            SceneBuilder.Set(sheet, "itemSlot", Slots(scene, sheet, grid, "B", UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.B, backgrounds.Length, null));
            Transform equipment = scene.Object("Equipment", sheet.transform).transform;
            // Twelve equipment slots go under a new "Equipment" child of the sheet.
            SceneBuilder.Set(sheet, "itemEquipSlot", Slots(scene, sheet, equipment, "E", UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.E, 12, null));
            // The ready item slots get an empty array rather than null.
            SceneBuilder.Set(sheet, "itemReadySlot", new UIPlayerSheetItemAndKiPower[0]);
            // One D slot, "Drop0" with index 0, is placed inside the sheet's drop box.
            Slots(scene, sheet, ((GameObject)SceneBuilder.Get(sheet, "dropItemsBox")).transform, "Drop", UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.D, 1, null);

            Transform kiGrid = ((GameObject)SceneBuilder.Get(sheet, "kiPowerGrid")).transform;
            // Enum.GetValues returns the values sorted by their unsigned magnitude. Slots skips
            // the first of them.
            KiPowerBase.IdEnum[] powers = (KiPowerBase.IdEnum[])Enum.GetValues(typeof(KiPowerBase.IdEnum));
            // With N enum values this makes N - 1 K slots, and slot i gets value i + 1. For
            // example, with nine values, slots 0 to 7 take values 1 to 8.
            SceneBuilder.Set(sheet, "kiPowerSlot", Slots(scene, sheet, kiGrid, "K", UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.K, powers.Length - 1, powers));
            // The R slots share the Ki grid with the K slots. Their count comes from
            // PlayerSheetManager, and their kiPowerID is None because no power list is passed.
            SceneBuilder.Set(sheet, "kiPowerReadySlot", Slots(scene, sheet, kiGrid, "R", UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.R, PlayerSheetManager.EQUIPED_KIPOWERS_QUANTITY, null));

            Transform skillGrid = ((GameObject)SceneBuilder.Get(sheet, "skillGrid")).transform;
            List<UIPlayerSheetSkill> skills = new List<UIPlayerSheetSkill>();
            // There is one sheet entry per SkillData.IdEnum value, in enum order. Each entry
            // points back to the sheet and is tapped through OnTap.
            foreach (SkillData.IdEnum id in Enum.GetValues(typeof(SkillData.IdEnum)))
            {
                UIPlayerSheetSkill skill = scene.Object("Skill_" + id, skillGrid, typeof(UISprite), typeof(UIPlayerSheetSkill)).GetComponent<UIPlayerSheetSkill>();
                SceneBuilder.Set(skill, "window", sheet);
                SceneBuilder.Set(skill, "skillId", id);
                SceneBuilder.Button(skill.gameObject, skill, "OnTap");
                skills.Add(skill);
            }
            SceneBuilder.Set(sheet, "skillSlot", skills.ToArray());

            // The description window is built first, then the item atlas that the sheet and the
            // shops read icons from.
            ItemDescriptionWindow(scene, ui);
            ItemAtlas(scene, ui);

            UIKiPowersDescriptionWindow kiPower = scene.Window<UIKiPowersDescriptionWindow>(ui, UIEnumIdentifier.UIKiPowersDescriptionWindow);
            SceneBuilder.Button(kiPower, "buttonAssignPoints", "ButtonAssignPointsOnClick");
            SceneBuilder.Button(kiPower, "buttonSelectKiPower", "ButtonSelectKiPowerOnClick");
            SceneBuilder.Button(scene.Object("ButtonClose", kiPower.transform), kiPower, "CloseButtonOnClick");
            // Ki powers get five full-level sprites, one per level of their five-long tables.
            // Skills below get three full sprites and three border sprites.
            SceneBuilder.Set(kiPower, "kiPowerLevelSpriteFull", Objects(scene, kiPower.transform, "LevelFull", 5));

            UISkillsDescriptionWindow skillWindow = scene.Window<UISkillsDescriptionWindow>(ui, UIEnumIdentifier.UISkillsDescriptionWindow);
            SceneBuilder.Button(skillWindow, "buttonAssignPoints", "ButtonAssignPointsOnClick");
            SceneBuilder.Button(scene.Object("ButtonClose", skillWindow.transform), skillWindow, "CloseButtonOnClick");
            // The skill level sprites are children of the window's level grid, so that grid must
            // already be set on the window.
            Transform stars = ((UIGrid)SceneBuilder.Get(skillWindow, "skillLevelGrid")).transform;
            SceneBuilder.Set(skillWindow, "skillLevelSpriteFull", Objects(scene, stars, "LevelFull", 3));
            SceneBuilder.Set(skillWindow, "skillLevelSpriteBorder", Objects(scene, stars, "LevelBorder", 3));
        }

        /// <summary>The sheet's tab buttons on their centring scroll view (ready, status, item, close, Ki power, emblem, skill).</summary>
        private static void SheetButtons(SceneBuilder scene, UIPlayerSheetWindow sheet)
        {
            // The button container is linked both ways: the sheet holds it and it holds the sheet.
            UIPlayerSheetButton buttons = scene.Object("containerButtons", sheet.transform, typeof(UIPlayerSheetButton)).GetComponent<UIPlayerSheetButton>();
            SceneBuilder.Set(sheet, "containerButtons", buttons);
            SceneBuilder.Set(buttons, "window", sheet);
            // The drag delay is 0.3 seconds.
            SceneBuilder.Set(buttons, "dragDelay", 0.3f);
            GameObject scroll = scene.Object("ScrollView", buttons.transform, typeof(UIPanel), typeof(UIScrollView), typeof(UICenterScroll));
            SceneBuilder.Set(buttons, "scrollView", scroll.GetComponent<UIScrollView>());
            SceneBuilder.Set(buttons, "scrollViewCenterScroll", scroll.GetComponent<UICenterScroll>());
            string[] names = { "ButtonReady", "ButtonStatus", "ButtonItems", "ButtonClose", "ButtonKiPowers", "ButtonEmblem", "ButtonSkills" };
            GameObject[] tabs = new GameObject[names.Length];
            // There is one more position than tabs. Positions 0 to 7 sit at x = 0, 200, …, 1400,
            // and the last has no tab.
            Transform[] positions = new Transform[names.Length + 1];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = scene.Object("Position" + i, scroll.transform).transform;
                positions[i].localPosition = new Vector3(200f * i, 0f, 0f);
                if (i < names.Length)
                {
                    GameObject tab = scene.Object(names[i], scroll.transform, typeof(UISprite), typeof(TweenHeight), typeof(BoxCollider), typeof(UIButton));
                    // The height tween starts disabled, so it does not play as soon as the object
                    // is active.
                    tab.GetComponent<TweenHeight>().enabled = false;
                    // tab is declared inside the loop body, so each closure captures its own tab
                    // and reports that tab to OnButtomClicked.
                    EventDelegate.Add(tab.GetComponent<UIButton>().onClick, () => buttons.OnButtomClicked(tab));
                    tabs[i] = tab;
                }
            }
            SceneBuilder.Set(buttons, "button", tabs);
            SceneBuilder.Set(buttons, "position", positions);
        }

        /// <summary>Item or Ki power slots of one type, each tapped for its description and dragged onto another slot.</summary>
        private static UIPlayerSheetItemAndKiPower[] Slots(SceneBuilder scene, UIPlayerSheetWindow sheet, Transform parent, string name,
            UIPlayerSheetWindow.PlayerSheetSlotTypeEnum type, int count, KiPowerBase.IdEnum[] powers)
        {
            // A count of zero returns an empty array.
            UIPlayerSheetItemAndKiPower[] slots = new UIPlayerSheetItemAndKiPower[count];
            for (int i = 0; i < count; i++)
            {
                GameObject gameObject = scene.Object(name + i, parent, typeof(UISprite), typeof(UIPlayerSheetItemAndKiPower));
                UIPlayerSheetItemAndKiPower slot = gameObject.GetComponent<UIPlayerSheetItemAndKiPower>();
                SceneBuilder.Set(slot, "type", type);
                SceneBuilder.Set(slot, "slot", i);
                SceneBuilder.Set(slot, "window", sheet);
                // When powers is given, it must hold at least count + 1 values, or powers[i + 1]
                // throws IndexOutOfRangeException on the last slot.
                SceneBuilder.Set(slot, "kiPowerID", powers != null ? powers[i + 1] : KiPowerBase.IdEnum.None);
                // With PressAndHold, a drag begins only after the slot is pressed and held, so a
                // quick tap still reaches OnTap.
                slot.restriction = UIDragDropItem.Restriction.PressAndHold;
                SceneBuilder.Button(gameObject, slot, "OnTap");
                slots[i] = slot;
            }
            return slots;
        }

        /// <summary>The item description, shared by the player sheet and the shops: its buttons inside their containers.</summary>
        private static void ItemDescriptionWindow(SceneBuilder scene, UIManager ui)
        {
            UIItemDescriptionWindow window = scene.Window<UIItemDescriptionWindow>(ui, UIEnumIdentifier.UIItemDescriptionWindow);
            SceneBuilder.Button(scene.Object("ButtonClose", window.transform), window, "OnCloseButtonClick");
            // The Equip and Drop buttons are new children of the sheet container. Use, Buy, Sell
            // and Repair are the window's own buttons, moved into their containers.
            Transform sheetButtons = ((GameObject)SceneBuilder.Get(window, "playersheetButtonsContainer")).transform;
            SceneBuilder.Button(scene.Object("ButtonEquip", sheetButtons), window, "OnEquipButtonClick");
            SceneBuilder.Button(scene.Object("ButtonDrop", sheetButtons), window, "OnDropButtonClick");
            // SetParent with worldPositionStays false keeps the button's local position, rotation
            // and scale under its new parent.
            SceneBuilder.Button(window, "useButton", "OnUseButtonClick").transform.SetParent(sheetButtons, false);
            Transform shopButtons = ((GameObject)SceneBuilder.Get(window, "shopButtonsContainer")).transform;
            SceneBuilder.Button(window, "buyButton", "OnBuyButtonClick").transform.SetParent(shopButtons, false);
            SceneBuilder.Button(window, "sellButton", "OnSellButtonClick").transform.SetParent(shopButtons, false);
            SceneBuilder.Button(window, "repairButton", "OnRepairButtonClick").transform.SetParent(shopButtons, false);
            foreach (string bars in new[] { "weaponRangeIntensityBars", "weaponDamageIntensityBars", "weaponSpeedIntensityBars", "weaponDefenseIntensityBars",
                "weaponCriticalIntensityBars", "helmAndArmorProtectionIntensityBars", "helmAndArmorEncumbranceIntensityBars", "helmAndArmorDeflectionIntensityBars" })
            {
                // The container is chosen by name prefix, so the five "weapon" bars go to
                // weaponContainer and the three helm and armour bars go to helmAndArmorContainer.
                // A new bar name must follow that prefix rule.
                string container = bars.StartsWith("weapon") ? "weaponContainer" : "helmAndArmorContainer";
                Transform parent = ((GameObject)SceneBuilder.Get(window, container)).transform;
                SceneBuilder.Set(window, bars, scene.Object(bars, parent, typeof(UIIntensityBars)).GetComponent<UIIntensityBars>());
            }
        }

        /// <summary>UIManager's item atlas, where the sheet, the HUD's ready items and the shops find each item's icon: the icons of the
        /// items' XML and the empty slot's.</summary>
        private static void ItemAtlas(SceneBuilder scene, UIManager ui)
        {
            // The atlas sits under UIManager. Its first sprite is the empty-slot icon, added ahead
            // of the item icons.
            UIAtlas atlas = scene.Object("ItemAtlas", ui.transform, typeof(UIAtlas)).GetComponent<UIAtlas>();
            atlas.spriteList.Add(new UISpriteData { name = "GUI_inventory_none" });
            XmlDocument items = new XmlDocument();
            // A missing resource makes Resources.Load return null, and .text then throws.
            // Malformed XML makes LoadXml throw XmlException.
            items.LoadXml(Resources.Load<TextAsset>("xml/Items").text);
            // GetElementsByTagName finds every SpriteIconName element at any depth, in document
            // order. A name that appears twice is added twice.
            foreach (XmlNode icon in items.GetElementsByTagName("SpriteIconName"))
            {
                atlas.spriteList.Add(new UISpriteData { name = icon.InnerText });
            }
            // The UI manager gets a one-element atlas array.
            SceneBuilder.Set(ui, "itemAtlas", new[] { atlas });
        }

        /// <summary>
        /// The helper makes count UISprite children named with a running index, for example
        /// "LevelFull0" to "LevelFull4", and returns them in index order. A count of zero gives an
        /// empty array.
        /// </summary>
        private static GameObject[] Objects(SceneBuilder scene, Transform parent, string name, int count)
        {
            GameObject[] objects = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                objects[i] = scene.Object(name + i, parent, typeof(UISprite));
            }
            return objects;
        }
    }
}
