// The interactions part of the levels: smart objects (NPC, chests, storage, a bundle to pick up) in the hub, and the pickups.
using System;
using SmartObjects;
using Ui;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Key string that the locked chest's KeyToActivateLogic is given as keyExpected, so a key
        /// only opens that chest when its value matches this text exactly.
        /// </summary>
        public const string LOCK_KEY = "Lockpick";
        /// <summary>
        /// The counsel trigger zone sits 11 units along x from the monk, who is placed at (0, 0,
        /// -7) on the same z line.
        /// </summary>
        public static readonly Vector3 COUNSEL_ZONE_POSITION = new Vector3(11f, 0f, -7f);

        /// <summary>Every level: Ki orb prefabs and what pickups need of the shared prefabs; the hub adds its smart objects and pickups.</summary>
        static partial void LevelInteractions(SceneBuilder scene, UIManager ui, GameObject player)
        {
            // The orbs controller is built before the hub check, so every level gets one; its
            // three prefab fields are then replaced by prepared copies.
            KiOrbsController orbs = scene.Object("KiOrbsController", null, typeof(KiOrbsController)).GetComponent<KiOrbsController>();
            // Each orb prefab is wrapped by Pickup with a trigger sphere and a KiOrbComponent
            // whose count matches the field: 20 here, then 10 and 5.
            orbs.kiOrbs20 = Pickup(Prefab(null, orbs.kiOrbs20), typeof(KiOrbComponent), 20);
            orbs.kiOrbs10 = Pickup(Prefab(null, orbs.kiOrbs10), typeof(KiOrbComponent), 10);
            orbs.kiOrbs5 = Pickup(Prefab(null, orbs.kiOrbs5), typeof(KiOrbComponent), 5);
            // This also runs in every level; InteractionPrefabs guards itself against preparing
            // the shared dropped-item prefab twice.
            InteractionPrefabs(scene);
            // Only the hub goes on, matched by comparing the active scene name with the enum
            // member's name, so the scene must be named exactly like that member.
            if (SceneManager.GetActiveScene().name != GameState.STATE.Level_A_AkoCastle.ToString())
            {
                return;
            }

            // Npc adds no talk component, so the ChattyNpc is added here once and each later
            // GetComponent call finds that same instance.
            GameObject npc = Npc(scene, "Npc_Monk", new Vector3(0f, 0f, -7f));
            // Records turns each name and value array into one line record for the named field:
            // the monk speaks first, then the player answers, 2 seconds each.
            SceneBuilder.Set(npc.AddComponent<ChattyNpc>(), "lines", Records(npc.GetComponent<ChattyNpc>(), "lines", new[]
            {
                new object[] { "ownerEnum", ChattyNpc.ChattyNpcLineStruct.OwnerEnum.SMART_OBJECT, "text", "Welcome home to Ako, samurai.", "time", 2f },
                new object[] { "ownerEnum", ChattyNpc.ChattyNpcLineStruct.OwnerEnum.INTERACTOR, "text", "It is good to be back.", "time", 2f }
            }));
            // A separate one-line set is stored in the secondLines field, with the same record
            // layout.
            SceneBuilder.Set(npc.GetComponent<ChattyNpc>(), "secondLines", Records(npc.GetComponent<ChattyNpc>(), "secondLines", new[]
            {
                new object[] { "ownerEnum", ChattyNpc.ChattyNpcLineStruct.OwnerEnum.SMART_OBJECT, "text", "The lord awaits you in the keep.", "time", 2f }
            }));

            // The elder's talk is extended: the HUD's dialogue panel holds the game while a tap advances it.
            GameObject elder = Npc(scene, "Npc_Elder", new Vector3(1f, 0f, -13f));
            // These values go on the CharacterComponent that Npc added; the monk keeps its
            // defaults.
            SceneBuilder.Set(elder.GetComponent<CharacterComponent>(), "name", "Elder");
            SceneBuilder.Set(elder.GetComponent<CharacterComponent>(), "dialogueSpriteName", "Elder");
            ChattyNpc elderTalk = elder.AddComponent<ChattyNpc>();
            elderTalk.IsExtended = true;
            // The player's reply carries an extra side value of 1 that the elder's own line leaves
            // unset, and both lines last 3 seconds.
            SceneBuilder.Set(elderTalk, "lines", Records(elderTalk, "lines", new[]
            {
                new object[] { "ownerEnum", ChattyNpc.ChattyNpcLineStruct.OwnerEnum.SMART_OBJECT, "text", "Sit, samurai. Hear how Ako fell.", "time", 3f },
                new object[] { "ownerEnum", ChattyNpc.ChattyNpcLineStruct.OwnerEnum.INTERACTOR, "text", "I am listening, elder.", "time", 3f, "side", (byte)1 }
            }));

            // An unlocked chest holding two items, set up through Chest.
            Chest(scene, "Chest", new Vector3(4f, 0f, -10f), false, "C_Rice_Bushel", "A_Tatami");
            // The returned object is kept because the key logic below and the hub events need this
            // chest.
            GameObject locked = Chest(scene, "LockedChest", new Vector3(-3f, 0f, -10f), true, "C_Mon_Pouch");
            // Only this chest gets KeyToActivateLogic, compared against LOCK_KEY.
            SceneBuilder.Set(locked.AddComponent<KeyToActivateLogic>(), "keyExpected", LOCK_KEY);

            // The storage chest reuses the smart object setup but has a PlayerStorage instead of
            // loot, plus an Animation component.
            GameObject storage = SmartObjectAt(scene, "StorageChest", new Vector3(7f, 0f, -5f), "Icon_Storage", typeof(Animation), typeof(PlayerStorage));
            SceneBuilder.Set(storage.GetComponent<PlayerStorage>(), "interactionType", AbstractCharacterController.InteractionType.OpenChest);
            // The storage window is built only in the hub, alongside the one chest that opens it.
            StorageWindow(scene, ui);

            // The bundle combines three components: a timed blank interaction, an item grant and
            // removal of the object when the interaction ends.
            GameObject bundle = SmartObjectAt(scene, "RiceBundle", new Vector3(-1f, 0f, -2f), "Icon_PickUp", typeof(BlankInteraction), typeof(GiveItem), typeof(DestroyOnInteractionEnd));
            // The interaction lasts half a second.
            SceneBuilder.Set(bundle.GetComponent<BlankInteraction>(), "timer", 0.5f);
            SceneBuilder.Set(bundle.GetComponent<BlankInteraction>(), "interactionType", AbstractCharacterController.InteractionType.PullAndPushObjects);
            SceneBuilder.Set(bundle.GetComponent<GiveItem>(), "items", new[] { "C_Rice_Bushel" });
            // The enum type is taken from the field's current value at run time, then the member
            // named SmartObjectEndInteraction is parsed from it. Enum.Parse throws if that name is
            // missing from the enum.
            SceneBuilder.Set(bundle.GetComponent<GiveItem>(), "giveTrigger", Enum.Parse(SceneBuilder.Get(bundle.GetComponent<GiveItem>(), "giveTrigger").GetType(), "SmartObjectEndInteraction"));

            // Three coins worth 25 each, laid out from i % 2 and i / 2: i = 0 gives (7, 0.5, 2), i
            // = 1 gives (7.4, 0.5, 2), and i = 2 gives (7, 0.5, 2.4).
            for (int i = 0; i < 3; i++)
            {
                Pickup(scene.Object("Mon" + i, null), typeof(MonComponent), 25).transform.position = new Vector3(7f + 0.4f * (i % 2), 0.5f, 2f + 0.4f * (i / 2));
            }
            // One loose Ki orb in the hub, worth 20 like the largest orb prefab.
            Pickup(scene.Object("KiOrb", null), typeof(KiOrbComponent), 20).transform.position = new Vector3(-3.7f, 0.5f, 2.7f);
            // The monk, the locked chest and the bundle built above are handed on to the hub's
            // events.
            AkoCastleEvents(scene, player, npc, locked, bundle);
            CounselCinematic(scene, player, npc);
        }

        /// <summary>The monk's counsel, south-east of the spawn: walking in takes the player to talk with the monk, who, the vendors'
        /// buttons put away, points the way to Kaihin in a longer line, teaches swimming, opens Kaihin on the world map as the next
        /// point, shows how to walk, and tells of Lord Asano in the opening cutscene (the game saved first).</summary>
        private static void CounselCinematic(SceneBuilder scene, GameObject player, GameObject monk)
        {
            // The zone carries the GameActionsComposer that runs the counsel.
            GameObject zone = Zone(scene, "CounselCinematic", COUNSEL_ZONE_POSITION, null, typeof(GameActionsComposer));
            // With this flag the composer starts when something enters the zone's trigger.
            SceneBuilder.Set(zone.GetComponent<GameActionsComposer>(), "activateOnTriggerEnter", true);
            // Each Step call below creates one action under this group object, in the same order
            // the summary tells the counsel.
            GameObject steps = scene.Object("Steps", zone.transform, typeof(GameAction), typeof(GroupGameAction));
            // The monk's smart object is shared by the walk target and the talk step.
            SmartObject smartObject = monk.GetComponent<SmartObject>();
            MoveCharacterGameAction toMonk = Step<MoveCharacterGameAction>(scene, steps, "ToTheMonk");
            SceneBuilder.Set(toMonk, "abstractCharacterController", player.GetComponent<PlayerController>());
            // The walk ends at the monk's approach point, which SmartObjectAt put 1.5 units in
            // front of the monk.
            SceneBuilder.Set(toMonk, "target", SceneBuilder.Get(smartObject, "approachingTransform"));
            SmartObjectInteractGameAction talk = Step<SmartObjectInteractGameAction>(scene, steps, "TalkWithTheMonk");
            // The talk is carried out by the player's own interactor on the monk's smart object.
            SceneBuilder.Set(talk, "smartObjectsInteractor", player.GetComponent<SmartObjectsInteractor>());
            SceneBuilder.Set(talk, "targetSmartObject", smartObject);
            // This step has no fields set.
            Step<CanShowVendorsButtonsGameAction>(scene, steps, "VendorsAway");
            PlayExtendedDialogGameAction counsel = Step<PlayExtendedDialogGameAction>(scene, steps, "Counsel");
            // The dialogue is attached to the CharacterComponent that Npc added to the monk.
            SceneBuilder.Set(counsel, "targetCharacter", monk.GetComponent<CharacterComponent>());
            SceneBuilder.Set(counsel, "text", "The harbour of Kaihin waits for you. Learn to swim before you go.");
            SceneBuilder.Set(counsel, "time", 3f);
            SceneBuilder.Set(Step<UnlockSkillGameAction>(scene, steps, "LearnSwimming"), "id", SkillData.IdEnum.Swimming);
            ShowNotificationGameAction learnt = Step<ShowNotificationGameAction>(scene, steps, "SkillLearnt");
            // Same pattern as the bundle's trigger: the enum type comes from the field's current
            // value, and Top is parsed from it.
            SceneBuilder.Set(learnt, "type", Enum.Parse(SceneBuilder.Get(learnt, "type").GetType(), "Top"));
            SceneBuilder.Set(learnt, "text", "Skill learnt: Swimming");
            SceneBuilder.Set(learnt, "time", 2f);
            // Both this step and the next name Kaihin: one opens it on the map, the other marks it
            // as the next point.
            SceneBuilder.Set(Step<MakeAvailableWorldMapPointGameAction>(scene, steps, "KaihinOpens"), "state", GameState.STATE.Level_B_Kaihin);
            SceneBuilder.Set(Step<SetNextWorldMapPointGameAction>(scene, steps, "KaihinNext"), "nextState", GameState.STATE.Level_B_Kaihin);
            SceneBuilder.Set(Step<ShowSideTutorialGameAction>(scene, steps, "HowToWalk"), "tutorialID", TutorialManager.TutorialID.Movement);
            // A 2 second pause between the walking tutorial and its next step.
            SceneBuilder.Set(Step<TimerGameAction>(scene, steps, "ReadWalk"), "time", 2f);
            // No fields are set; the step goes on within the tutorial opened just above.
            Step<ShowNextSideTutorialStepGameAction>(scene, steps, "HowToRun");
            SceneBuilder.Set(Step<TimerGameAction>(scene, steps, "ReadRun"), "time", 2f);
            // The cutscene is named by the enum member's string, so that name must match the
            // cutscene.
            SceneBuilder.Set(Step<ShowCutsceneGameAction>(scene, steps, "TaleOfAsano"), "cutsceneName", GameState.STATE.Cutscene_1_Opening.ToString());
        }

        /// <summary>What the hub's pickups and chests need of the shared prefabs: the dropped item's body, dialogue bubble, icon atlas.</summary>
        private static void InteractionPrefabs(SceneBuilder scene)
        {
            // The dropped-item prefab is read from the ItemsManager found in the scene.
            GameObject dumb = (GameObject)SceneBuilder.Get(scene.Find<ItemsManager>(), "dumbCollectableItemPrefab");
            // ThrowGameObjectComponent marks the prefab as already prepared. Because this runs in
            // every level, the check keeps later loads from stacking a second collider, body and
            // thrower on the shared prefab.
            if (dumb.GetComponent<ThrowGameObjectComponent>() == null)
            {
                dumb.tag = "DumbCollectableItem";
                dumb.AddComponent<SphereCollider>().radius = 0.4f;
                // The body is kinematic, so physics does not push the item around.
                dumb.AddComponent<Rigidbody>().isKinematic = true;
                // GetMask returns an int, so it is cast because the field is set by name and must
                // receive a LayerMask.
                SceneBuilder.Set(dumb.AddComponent<ThrowGameObjectComponent>(), "layerMask", (LayerMask)LayerMask.GetMask("Ground"));
            }
            UIHudWindow hud = scene.Find<UIHudWindow>();
            UISmartObjectIcon icon = ((GameObject)SceneBuilder.Get(hud, "smartObjectIconPrefab")).GetComponent<UISmartObjectIcon>();
            // The atlas is created as a child of the icon prefab so that it belongs to it.
            UIAtlas atlas = scene.Object("SmartObjectIconsAtlas", icon.transform, typeof(UIAtlas)).GetComponent<UIAtlas>();
            // The names match those used in SmartObjectAt callers and in Chest; each entry gets
            // only a name, with no sprite rectangle.
            foreach (string sprite in new[] { "Icon_Talk", "Icon_Chest", "Icon_Chest_Locked", "Icon_Storage", "Icon_PickUp" })
            {
                UISpriteData data = new UISpriteData();
                data.name = sprite;
                atlas.spriteList.Add(data);
            }
            // The icon is given a one-element array holding this atlas.
            SceneBuilder.Set(icon, "iconPossibleAtlas", new[] { atlas });
            SceneBuilder.Set(icon, "normalColor", Color.white);
            SceneBuilder.Set(icon, "activeColor", Color.yellow);
        }

        /// <summary>A coin or Ki orb: a trigger sphere with its component worth count.</summary>
        private static GameObject Pickup(GameObject pickup, Type component, int count)
        {
            // As a trigger the sphere detects the player without blocking movement; its radius is
            // 0.3.
            pickup.AddComponent<SphereCollider>().isTrigger = true;
            pickup.GetComponent<SphereCollider>().radius = 0.3f;
            // The component is added by type and its count set by field name, so any type passed
            // here must have a count field, as MonComponent and KiOrbComponent do here.
            SceneBuilder.Set(pickup.AddComponent(component), "count", count);
            // Returning the same object lets callers chain calls, as the coin loop does when it
            // sets the position.
            return pickup;
        }

        /// <summary>A smart object: its approach point in front, the icon above it, and the tap collider on the SmartObject layer.</summary>
        private static GameObject SmartObjectAt(SceneBuilder scene, string name, Vector3 position, string icon, params Type[] components)
        {
            // scene.Object adds the SmartObject, whose approach and icon pivot transforms are read
            // below and must already exist.
            GameObject gameObject = scene.Object(name, null, typeof(SmartObject));
            gameObject.transform.position = position;
            SmartObject smartObject = gameObject.GetComponent<SmartObject>();
            Transform approach = (Transform)SceneBuilder.Get(smartObject, "approachingTransform");
            // Local z of 1.5 puts the approach point in front. Its world rotation looks down -z,
            // back toward the object while the object is unrotated.
            approach.localPosition = new Vector3(0f, 0f, 1.5f);
            approach.rotation = Quaternion.LookRotation(Vector3.back);
            ((Transform)SceneBuilder.Get(smartObject, "iconPivot")).localPosition = new Vector3(0f, 2f, 0f);
            // The threshold is a squared distance: 1 means within 1 unit. The 360 degree angle
            // accepts any facing.
            SceneBuilder.Set(smartObject, "sqrDistanceThreshold", 1f);
            SceneBuilder.Set(smartObject, "directionAngleThreshold", 360f);
            SceneBuilder.Set(smartObject, "useInteractionIcon", true);
            SceneBuilder.Set(smartObject, "spriteName", icon);
            // The tap box sits on a child. Its center at 0.8 and height of 1.6 span from the
            // ground up to 1.6.
            GameObject tap = scene.Object("TapReceiver", gameObject.transform, typeof(BoxCollider), typeof(TapReceiver));
            tap.tag = "SmartObject";
            tap.layer = LayerMask.NameToLayer("SmartObject");
            tap.GetComponent<BoxCollider>().center = new Vector3(0f, 0.8f, 0f);
            tap.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.6f, 1.2f);
            // The receiver and the smart object are linked both ways.
            SceneBuilder.Set(tap.GetComponent<TapReceiver>(), "smartObject", smartObject);
            SceneBuilder.Set(smartObject, "tapReceiver", tap.GetComponent<TapReceiver>());
            // Extra components are added last, in the order given.
            foreach (Type component in components)
            {
                gameObject.AddComponent(component);
            }
            return gameObject;
        }

        /// <summary>A chest holding items, thrown out when it opens; a locked one takes no taps until a key unlocks it.</summary>
        private static GameObject Chest(SceneBuilder scene, string name, Vector3 position, bool locked, params string[] items)
        {
            // Every chest uses the plain chest icon; LootHolder gets the locked icon name below to
            // switch to.
            GameObject chest = SmartObjectAt(scene, name, position, "Icon_Chest", typeof(Animation), typeof(LootHolder));
            LootHolder loot = chest.GetComponent<LootHolder>();
            SceneBuilder.Set(loot, "locked", locked);
            SceneBuilder.Set(loot, "normalIconSpriteName", "Icon_Chest");
            SceneBuilder.Set(loot, "lockedIconSpriteName", "Icon_Chest_Locked");
            SceneBuilder.Set(loot, "interactionType", AbstractCharacterController.InteractionType.OpenChest);
            SceneBuilder.Set(loot, "items", new System.Collections.Generic.List<string>(items));
            // Three launch forces for thrown items, each lifting by 2: one to either side and one
            // straight along -z.
            SceneBuilder.Set(loot, "possibleForces", new System.Collections.Generic.List<Vector3> { new Vector3(2.5f, 2f, -1.5f), new Vector3(-2.5f, 2f, -1.5f), new Vector3(0f, 2f, -3f) });
            // LootHolder arrives with its own input collider. It is destroyed right away and
            // replaced by the TapReceiver's box, so the chest has a single collider for taps.
            UnityEngine.Object.DestroyImmediate(((Collider)SceneBuilder.Get(loot, "inputReceiverCollider")).gameObject);
            SceneBuilder.Set(loot, "inputReceiverCollider", chest.transform.Find("TapReceiver").GetComponent<Collider>());
            return chest;
        }

        /// <summary>A neutral townsperson as its prefab: body on the Character layer, agent, animator, health, and the smart object to talk to.</summary>
        private static GameObject Npc(SceneBuilder scene, string name, Vector3 position)
        {
            // NPCs start as smart objects with the talk icon and no extra components.
            GameObject npc = SmartObjectAt(scene, name, position, "Icon_Talk");
            // Only the root goes on the Character layer; the tap child stays on the SmartObject
            // layer.
            npc.layer = LayerMask.NameToLayer("Character");
            CapsuleCollider capsule = npc.AddComponent<CapsuleCollider>();
            capsule.radius = 0.4f;
            capsule.height = 1.8f;
            // With height 1.8 and center 0.9, the capsule spans from the ground up to 1.8.
            capsule.center = new Vector3(0f, 0.9f, 0f);
            npc.AddComponent<NavMeshAgent>();
            AnimatorControllerData animator = new AnimatorControllerData();
            // The controller has one layer holding an Idle state.
            animator.AddLayer().AddState("Idle", 2f, true);
            npc.AddComponent<Animator>().runtimeAnimatorController = animator;
            npc.AddComponent<AudioSource>();
            npc.AddComponent<CharacterAudioController>();
            CharacterComponent character = npc.AddComponent<CharacterComponent>();
            // Health is set to 100.
            character.TotalHealth = 100f;
            ((Transform)SceneBuilder.Get(character, "headPivot")).localPosition = new Vector3(0f, 1.7f, 0f);
            ((Transform)SceneBuilder.Get(character, "chestFrontPivot")).localPosition = new Vector3(0f, 1.3f, 0.3f);
            // The controller is added last, after the character and its pivots.
            npc.AddComponent<NeutralCharacterController>();
            return npc;
        }

        /// <summary>The storage chest's window: backpack and storage grids of draggable item slots, the carry and store drop areas.</summary>
        private static void StorageWindow(SceneBuilder scene, UIManager ui)
        {
            // The window is created through the scene helper under its identifier.
            UIPlayerStorageWindow window = scene.Window<UIPlayerStorageWindow>(ui, UIEnumIdentifier.UIPlayerStorageWindow);
            // The close button calls the window's OnCloseButtonClick.
            SceneBuilder.Button(scene.Object("ButtonClose", window.transform), window, "OnCloseButtonClick");
            // The field names are built by joining strings, such as interactorScrollView or
            // storageItemsGrid, so renaming those fields breaks the lookup.
            foreach (string side in new[] { "interactor", "storage" })
            {
                // Each grid is moved under its scroll view. The false argument keeps its local
                // transform rather than its world position.
                UIScrollView scroll = (UIScrollView)SceneBuilder.Get(window, side + "ScrollView");
                ((UIGrid)SceneBuilder.Get(window, side + "ItemsGrid")).transform.SetParent(scroll.transform, false);
            }
            // The slot prefab lets items be dragged, and its drag-scroll component passes drags on
            // to the scroll view.
            GameObject slot = Prefab("StorageSlot", null, typeof(UISprite), typeof(BoxCollider), typeof(UIDragScrollView), typeof(UIPlayerStorageDragAndDropItem));
            UIPlayerStorageDragAndDropItem item = slot.GetComponent<UIPlayerStorageDragAndDropItem>();
            SceneBuilder.Set(item, "window", window);
            // The slot points to itself as its parentGameObject.
            SceneBuilder.Set(item, "parentGameObject", slot);
            // A press has to be held for 0.2 seconds before it counts.
            item.pressAndHoldDelay = 0.2f;
            SceneBuilder.Set(window, "itemSlotPrefab", slot);
            // Each pair holds a window field name and the slot type its drop area stands for.
            foreach (object[] area in new[] { new object[] { "carryArea", UIPlayerStorageWindow.PlayerStorageSlotTypeEnum.Carry },
                new object[] { "storeArea", UIPlayerStorageWindow.PlayerStorageSlotTypeEnum.Store } })
            {
                GameObject surface = (GameObject)SceneBuilder.Get(window, (string)area[0]);
                // The collider lets the area receive drops, and Type tells the drop which side it
                // belongs to.
                surface.AddComponent<BoxCollider>();
                UIPlayerStorageDragAndDropItem drop = surface.AddComponent<UIPlayerStorageDragAndDropItem>();
                drop.Type = (UIPlayerStorageWindow.PlayerStorageSlotTypeEnum)area[1];
                SceneBuilder.Set(drop, "window", window);
                // Both areas start hidden.
                surface.SetActive(false);
            }
        }
    }
}
