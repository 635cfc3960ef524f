// The level scenes: one common setup of managers, UI root with HUD and pause windows, camera, ground and the player.
using System;
using Ui;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        // Equipment slots as the saves fill them: three weapon hands, helm, armor, pack, charm, then the four ready items.
        private static readonly ItemData.SlotTypeEnum[] EQUIPMENT_SLOTS =
        {
            ItemData.SlotTypeEnum.Weapon, ItemData.SlotTypeEnum.Weapon, ItemData.SlotTypeEnum.Weapon, ItemData.SlotTypeEnum.Helm,
            ItemData.SlotTypeEnum.Armor, ItemData.SlotTypeEnum.Backpack, ItemData.SlotTypeEnum.Miscellaneous,
            ItemData.SlotTypeEnum.Ready, ItemData.SlotTypeEnum.Ready, ItemData.SlotTypeEnum.Ready, ItemData.SlotTypeEnum.Ready
        };
        /// <summary>
        /// Index of the first Ready entry in EQUIPMENT_SLOTS. Entries 0–2 are weapons, 3 is the
        /// helm, 4 the armor, 5 the backpack, 6 the charm, and 7–10 the four ready items. The HUD
        /// receives this index as firstReadyItemSlot, so it has to change whenever the slot array
        /// is reordered.
        /// </summary>
        private const int FIRST_READY_SLOT = 7;
        /// <summary>
        /// Shared by the camera, which is placed relative to this point, and by the spawner's
        /// SpawnPosition child. Changing it moves both together. The ground box's top face is at y
        /// = 0, so y 0 puts the spawn on the ground.
        /// </summary>
        public static readonly Vector3 SPAWN_POSITION = new Vector3(2f, 0f, -3f);

        /// <summary>
        /// Holder for every object that Prefab builds in the current level. Level resets it to
        /// null, and Prefab creates it again on first use, so each built scene gets its own holder.
        /// </summary>
        private static GameObject prefabs;

        /// <summary>
        /// Level calls this after WorldMapWindows and before the ground is made, so the player
        /// sheet windows go onto the same UI root as the HUD, pause and map windows.
        /// </summary>
        static partial void PlayerSheetWindows(SceneBuilder scene, UIManager ui);

        // The parts a level holds for the other jobs, written beside this file, one file a part (Scenes.<Part>.cs).
        static partial void LevelCombat(SceneBuilder scene, UIManager ui, GameObject player);
        /// <summary>
        /// Level calls all of these after LevelManagers, in the order they are declared. Each one
        /// can therefore find the managers already in the scene and receives the player object that
        /// PlayerCharacter returned.
        /// </summary>
        static partial void LevelPowers(SceneBuilder scene, UIManager ui, GameObject player);
        static partial void LevelProgress(SceneBuilder scene, UIManager ui, GameObject player);
        static partial void LevelEvents(SceneBuilder scene, UIManager ui, GameObject player);
        static partial void LevelInteractions(SceneBuilder scene, UIManager ui, GameObject player);
        static partial void LevelShop(SceneBuilder scene, UIManager ui, GameObject player);
        static partial void LevelWorld(SceneBuilder scene, UIManager ui, GameObject player);
        static partial void LevelGuidance(SceneBuilder scene, UIManager ui, GameObject player);

        /// <summary>
        /// Gives every GameState.STATE value except Menu and Cutscene_1_Opening the same Level
        /// builder. A state added to the enum becomes a level scene unless it is added to the
        /// exclusions here.
        /// </summary>
        static partial void RegisterLevels()
        {
            foreach (GameState.STATE state in Enum.GetValues(typeof(GameState.STATE)))
            {
                if (state != GameState.STATE.Menu && state != GameState.STATE.Cutscene_1_Opening)
                {
                    // The scene key is the enum member's name, for example "Level_001" or
                    // "DuelMode". Every registered key maps to the one Level method.
                    SceneManager.Register(state.ToString(), Level);
                }
            }
        }

        /// <summary>A level: managers, UI root, main camera, ground, the player at its spawn point, then the level managers.</summary>
        private static void Level()
        {
            // A fresh builder for each level load. All objects below are made through it until
            // Activate at the end.
            SceneBuilder scene = new SceneBuilder();
            // Cleared so that Prefab makes a new holder for this scene, rather than parenting
            // prefabs under the holder of a previously built level.
            prefabs = null;
            scene.Object("GameManager", null, typeof(GameManager));
            // The main camera carries its own AudioListener and the CameraController that the
            // level drives.
            GameObject camera = scene.Object("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(CameraController));
            camera.tag = "MainCamera";
            // Bird view keeps the camera's scene rotation: looking down at the spawn from the bird view offset.
            Vector3 birdView = new Vector3(6f, 9f, 6f);
            // Worked position: (2, 0, -3) + (6, 9, 6) = (8, 9, 3). LookRotation(-birdView) then
            // faces along (-6, -9, -6), straight back down at the spawn point.
            camera.transform.position = SPAWN_POSITION + birdView;
            camera.transform.rotation = Quaternion.LookRotation(-birdView);
            CameraController cameraController = camera.GetComponent<CameraController>();
            // Reads the controller's gameCamera field and destroys that camera's object at once.
            // The next step points the field at the main camera instead. The read has to come
            // before the Set, or the main camera itself would be destroyed.
            UnityEngine.Object.DestroyImmediate(((Camera)SceneBuilder.Get(cameraController, "gameCamera")).gameObject);
            SceneBuilder.Set(cameraController, "gameCamera", camera.GetComponent<Camera>());
            // Exploration starts in BirdView. The gang-fight tables each hold three distance or
            // height values.
            SceneBuilder.Set(cameraController, "initialCameraSetting", CameraController.ExplorationCameraSetting.BirdView);
            SceneBuilder.Set(cameraController, "gangFightCamXZ_Distances", new[] { 5f, 6f, 7f });
            SceneBuilder.Set(cameraController, "gangFightCamHeights", new[] { 5f, 6f, 7f });
            // A transparent fade sprite, so the level starts visible rather than covered by the
            // fade.
            cameraController.FadeEffectSpriteRenderer.color = Color.clear;

            // The window builders all attach to this one UI root: first the HUD, debug, pause and
            // defeat windows, then the map windows, then the sheet windows.
            UIManager ui = scene.UiRoot();
            LevelWindows(scene, ui);
            WorldMapWindows(scene, ui);
            PlayerSheetWindows(scene, ui);

            // Ground is tagged and layered "Ground", so a layer with that exact name must exist
            // for NameToLayer to find it.
            GameObject ground = scene.Object("Ground", null, typeof(BoxCollider));
            ground.tag = "Ground";
            ground.layer = LayerMask.NameToLayer("Ground");
            BoxCollider groundBox = ground.GetComponent<BoxCollider>();
            // Centre y -0.5 with height 1 puts the box's top face at y = 0. A 200 by 200 size
            // covers x and z from -100 to 100 around the origin, which includes the spawn point
            // (2, 0, -3).
            groundBox.center = new Vector3(0f, -0.5f, 0f);
            groundBox.size = new Vector3(200f, 1f, 200f);

            // The player is built before the spawner. The spawner only receives the spawn
            // transform, while the player is passed on to the level parts below.
            GameObject player = PlayerCharacter(scene);
            GameObject spawner = scene.Object("PlayerSpawner", null, typeof(PlayerSpawnerComponent));
            // The spawn point is a child of the spawner, but its world position is set directly to
            // SPAWN_POSITION.
            Transform spawn = scene.Object("SpawnPosition", spawner.transform).transform;
            spawn.position = SPAWN_POSITION;
            // A one-element array, so this level has exactly one spawn position.
            SceneBuilder.Set(spawner.GetComponent<PlayerSpawnerComponent>(), "spawnPositions", new[] { spawn });

            // The EasyTouch object is created before LevelManagers builds the ETCJoystick under
            // the input manager.
            scene.Object("EasyTouch", null, typeof(EasyTouch));
            // The managers must exist before the level parts below run, since those parts are
            // handed the same scene and player and may look them up.
            LevelManagers(scene);
            LevelCombat(scene, ui, player);
            LevelPowers(scene, ui, player);
            LevelProgress(scene, ui, player);
            LevelEvents(scene, ui, player);
            LevelInteractions(scene, ui, player);
            LevelShop(scene, ui, player);
            LevelWorld(scene, ui, player);
            LevelGuidance(scene, ui, player);
            // Runs last, after every object and field reference above has been set up.
            scene.Activate();
        }

        /// <summary>The managers a level's code reaches at its start.</summary>
        private static void LevelManagers(SceneBuilder scene)
        {
            // One object per manager, each named after its component. Several are filled in by
            // helpers as soon as they are made: skills, ki powers, items, particles and music.
            scene.Object("ProgressionManager", null, typeof(ProgressionManager));
            SkillsData(scene.Object("SkillsManager", null, typeof(SkillsManager)).GetComponent<SkillsManager>());
            KiPowerPrefabs(scene, scene.Object("KiPowersManager", null, typeof(KiPowers.KiPowersManager)).GetComponent<KiPowers.KiPowersManager>());
            // Kept in a local variable so ItemPrefabs can be handed the scene and the manager
            // together.
            ItemsManager items = scene.Object("ItemsManager", null, typeof(ItemsManager)).GetComponent<ItemsManager>();
            ItemPrefabs(scene, items);
            scene.Object("TimeScaleManager", null, typeof(TimeScaleManager));
            // Kept so that Joystick can place the on-screen stick under this object and register
            // it in the input manager's joysticks field.
            GameObject input = scene.Object("InputManager", null, typeof(InputManager));
            scene.Object("HudManager", null, typeof(HudManager));
            scene.Object("PlayerSheetManager", null, typeof(PlayerSheetManager));
            scene.Object("PauseManager", null, typeof(PauseManager));
            scene.Object("ForfeitManager", null, typeof(ForfeitManager));
            scene.Object("DefeatedManager", null, typeof(DefeatedManager));
            scene.Object("CheckPointsManager", null, typeof(CheckPointsManager));
            scene.Object("EventsManager", null, typeof(EventsSystem.EventsManager));
            scene.Object("TutorialManager", null, typeof(TutorialManager));
            scene.Object("VendorsManager", null, typeof(VendorsManager));
            scene.Object("PlayerStorage", null, typeof(PlayerStorageDataManager));
            scene.Object("StatisticsManager", null, typeof(StatisticsManager));
            scene.Object("VictoryManager", null, typeof(VictoryManager));
            scene.Object("SpawnManager", null, typeof(SpawnManager));
            Particles(scene.Object("ParticlesController", null, typeof(ParticlesController)).GetComponent<ParticlesController>());
            scene.Object("GroundMaterialManager", null, typeof(GroundMaterialManager));
            scene.Object("CombatAnimationController", null, typeof(CombatAnimationController));
            scene.Object("CombatService", null, typeof(CombatService));
            scene.Object("AIManager", null, typeof(AIManager));
            scene.Object("SpecialAttacksManager", null, typeof(SpecialAttack.SpecialAttacksManager));
            Musics(scene.Object("MusicController", null, typeof(MusicController)).GetComponent<MusicController>());

            // One object carries both the tap-to-move listener and the joystick move listener.
            GameObject touch = scene.Object("TouchMoveListener", null, typeof(TouchMoveListener), typeof(OneJoystickMoveListener));
            // The tap marker is a prefab under the inactive holder, with an Animator and a
            // TapTargetIndicator, stored in the listener's movementTargetPrefab field.
            SceneBuilder.Set(touch.GetComponent<TouchMoveListener>(), "movementTargetPrefab", Prefab("TapTargetIndicator", null, typeof(Animator), typeof(TapTargetIndicator)));
            Joystick(scene, input.GetComponent<InputManager>(), touch.GetComponent<OneJoystickMoveListener>());
        }

        /// <summary>The input manager's on-screen joystick, bottom left (centred on 140, 140), driving the joystick move listener:
        /// its axes inverted, as the listener reads them like the keys (W, up, is -1).</summary>
        private static void Joystick(SceneBuilder scene, InputManager input, OneJoystickMoveListener listener)
        {
            // The joystick becomes a child of the InputManager object.
            ETCJoystick joystick = scene.Object("LeftJoystick", input.transform, typeof(ETCJoystick)).GetComponent<ETCJoystick>();
            joystick.anchor = ETCBase.RectAnchor.BottomLeft;
            // Bottom-left anchor, offset 40 and sized 200, so its centre lands at 40 + 100 = 140
            // on each axis.
            joystick.anchorOffet = new Vector2(40f, 40f);
            joystick.size = new Vector2(200f, 200f);
            joystick.axisX.invertedAxis = true;
            joystick.axisY.invertedAxis = true;
            // Subscribed with +=, so the listener's move and move-end handlers are added to
            // whatever the joystick already calls.
            joystick.onMove += listener.OnLeftJoystickMove;
            joystick.onMoveEnd += listener.OnLeftJoystickMoveEnd;
            // The input manager's joysticks field is replaced with a one-element array holding
            // only this stick's object.
            SceneBuilder.Set(input, "joysticks", new[] { joystick.gameObject });
        }

        /// <summary>The music table: a clip file per music, and each level's theme, combat and duel musics.</summary>
        private static void Musics(MusicController music)
        {
            // Every MusicID value gets a row, so adding an enum member also adds a music entry.
            MusicController.MusicID[] ids = (MusicController.MusicID[])Enum.GetValues(typeof(MusicController.MusicID));
            // Each entry's filename is the lower-cased enum name, so MEADOW gives "meadow".
            // Records builds elements of whatever type the musicData field holds.
            SceneBuilder.Set(music, "musicData", Records(music, "musicData", Array.ConvertAll(ids, id => new object[] { "musicType", id, "filename", id.ToString().ToLowerInvariant() })));
            // Each LEVEL_MUSICS row is [level, theme, combat, duel]. The rows are turned into
            // name/value pairs for that field's element type.
            SceneBuilder.Set(music, "levelMusics", Records(music, "levelMusics", Array.ConvertAll(LEVEL_MUSICS, row => new object[] { "level", row[0], "themeMusic", row[1], "combatMusic", row[2], "duelMusic", row[3] })));
        }

        /// <summary>
        /// One row per level that has music. Registered states missing from this table, such as any
        /// STATE not listed, get no levelMusics entry here.
        /// </summary>
        private static readonly object[][] LEVEL_MUSICS =
        {
            Musics(GameState.STATE.Level_0_Forest, MusicController.MusicID.MEADOW, MusicController.MusicID.ENEMIES_COMBAT),
            Musics(GameState.STATE.Level_001, MusicController.MusicID.AUDIO_AMBIENT_JOURNEY, MusicController.MusicID.AUDIO_EVENT_BATTLE),
            Musics(GameState.STATE.Level_002, MusicController.MusicID.ESPIONAGE, MusicController.MusicID.TEAM_ASSAULT),
            Musics(GameState.STATE.Level_003, MusicController.MusicID.DANGEROUS_DUNGEON, MusicController.MusicID.FRANTIC_BATTLE),
            Musics(GameState.STATE.Level_004, MusicController.MusicID.HARP_AND_PIZZ, MusicController.MusicID.DRUM_BATTLE),
            Musics(GameState.STATE.Level_005, MusicController.MusicID.MIDDLE_EASTERN_MARKET, MusicController.MusicID.AUDIO_EVENT_HAZARDS),
            Musics(GameState.STATE.Level_006, MusicController.MusicID.PHOENIX_RISING, MusicController.MusicID.FRANTIC_BATTLE),
            Musics(GameState.STATE.Level_A_AkoCastle, MusicController.MusicID.SOPHISTICATED_CITY, MusicController.MusicID.ENEMIES_COMBAT),
            Musics(GameState.STATE.Level_B_Kaihin, MusicController.MusicID.UPBEAT_CITY, MusicController.MusicID.SEA_BATTLE),
            Musics(GameState.STATE.Level_X1_Nightmare, MusicController.MusicID.AUDIO_AMBIENT_NIGHTMARE, MusicController.MusicID.NIGHTMARE_SHADOW_BOSS),
            Musics(GameState.STATE.Level_X2_Nightmare, MusicController.MusicID.AUDIO_AMBIENT_NIGHTMARE, MusicController.MusicID.NIGHTMARE_SHADOW_BOSS),
            Musics(GameState.STATE.Ako_Dojo, MusicController.MusicID.LEARNING, MusicController.MusicID.DRUM_BATTLE),
            Musics(GameState.STATE.DuelMode, MusicController.MusicID.AUDIO_AMBIENT_BOSS, MusicController.MusicID.EPIC_COMBAT)
        };

        /// <summary>
        /// Builds one LEVEL_MUSICS row. For example, Level_003 gives { Level_003,
        /// DANGEROUS_DUNGEON, FRANTIC_BATTLE, EPIC_COMBAT }. The duel music is EPIC_COMBAT in every
        /// row.
        /// </summary>
        private static object[] Musics(GameState.STATE level, MusicController.MusicID theme, MusicController.MusicID combat)
        {
            return new object[] { level, theme, combat, MusicController.MusicID.EPIC_COMBAT };
        }

        /// <summary>Elements for owner's inspector array or list field (private serializable structs or classes), holding the given name/value pairs.</summary>
        private static Array Records(object owner, string field, object[][] rows)
        {
            // The field's current value is used only to learn its type. It must already hold an
            // array or list, because a null value makes GetType throw a NullReferenceException.
            Type collection = SceneBuilder.Get(owner, field).GetType();
            // For an array field this is the element type. Otherwise it takes the first generic
            // argument, so List<X> gives X.
            Type type = collection.IsArray ? collection.GetElementType() : collection.GetGenericArguments()[0];
            // Always returns an Array, even when the field is a List. That is why LevelWindows
            // adds the startPositions records into the existing list one by one instead of
            // assigning the result.
            Array array = Array.CreateInstance(type, rows.Length);
            for (int i = 0; i < rows.Length; i++)
            {
                // Needs a parameterless constructor, which structs always have. For a struct the
                // record is boxed, and the field writes below change that box, which is then
                // stored.
                object record = Activator.CreateInstance(type);
                // Each row is a flat sequence of name/value pairs, so j steps by 2. For example, {
                // "level", X, "themeMusic", Y } sets two fields. A row with an odd count reads
                // past its end and throws.
                for (int j = 0; j < rows[i].Length; j += 2)
                {
                    // GetField(string) finds only public fields. A misspelled or non-public name
                    // returns null, and the SetValue call then throws.
                    type.GetField((string)rows[i][j]).SetValue(record, rows[i][j + 1]);
                }
                // Stores the filled record at index i. For a struct, the array keeps its own copy
                // of the boxed value.
                array.SetValue(record, i);
            }
            return array;
        }

        /// <summary>A prefab: an object (new, or the one given) kept under the scene's inactive prefab holder, with the given components.</summary>
        private static GameObject Prefab(string name, GameObject prefab, params Type[] components)
        {
            if (prefabs == null)
            {
                prefabs = new GameObject("LevelPrefabs");
                // An inactive holder makes every prefab under it inactive in the hierarchy, so
                // their components do not run Awake or Update while they are stored there.
                prefabs.SetActive(false);
            }
            // The name is used only when a new object is made. HudPrefab passes null together with
            // an existing placeholder, which keeps that object's name.
            prefab = prefab ?? new GameObject(name);
            // Passing false keeps the object's local position, rotation and scale instead of
            // preserving its world placement.
            prefab.transform.SetParent(prefabs.transform, false);
            foreach (Type component in components)
            {
                prefab.AddComponent(component);
            }
            return prefab;
        }

        /// <summary>One particle prefab per particle type the code creates.</summary>
        private static void Particles(ParticlesController particles)
        {
            ParticlesController.ParticleType[] types = (ParticlesController.ParticleType[])Enum.GetValues(typeof(ParticlesController.ParticleType));
            // NONE is left out, so it gets no prefab and no particle data entry.
            types = Array.FindAll(types, type => type != ParticlesController.ParticleType.NONE);
            // One record per type. Each holds a new prefab named after the type with a
            // ParticleSystem, stored in the field named "particlePrebab".
            SceneBuilder.Set(particles, "particleDataList", Records(particles, "particleDataList",
                Array.ConvertAll(types, type => new object[] { "particleType", type, "particlePrebab", Prefab(type.ToString(), null, typeof(ParticleSystem)) })));
        }

        /// <summary>A character's body as its prefab: tag and layer, collider, kinematic body, sounds, agent, animator, backpack and equipment slots.</summary>
        private static GameObject CharacterBody(SceneBuilder scene, string name, string tag, RuntimeAnimatorController animator)
        {
            // Created at the scene root with no parent. CharacterBody adds its components one by
            // one below.
            GameObject character = scene.Object(name, null);
            character.tag = tag;
            // The layer is looked up by the tag's name, so each character tag needs a layer with
            // the same name, for example "Player".
            character.layer = LayerMask.NameToLayer(tag);
            CapsuleCollider capsule = character.AddComponent<CapsuleCollider>();
            capsule.radius = 0.4f;
            capsule.height = 1.8f;
            // Height 1.8 centred 0.9 up spans y from 0 to 1.8, so the capsule's bottom sits at the
            // character's feet. The radius is 0.4.
            capsule.center = new Vector3(0f, 0.9f, 0f);
            // Kinematic, so gravity and physics forces never move the body. Its movement comes
            // from the other components, such as the NavMeshAgent.
            character.AddComponent<Rigidbody>().isKinematic = true;
            character.AddComponent<AudioSource>();
            character.AddComponent<CharacterAudioController>();
            character.AddComponent<NavMeshAgent>();
            character.AddComponent<Animator>().runtimeAnimatorController = animator;
            character.AddComponent<Backpack>();
            // Every character body gets the same eleven-slot layout from EQUIPMENT_SLOTS.
            EquipmentSlots(character.AddComponent<EquipmentManager>());
            return character;
        }

        /// <summary>The equipment's slots as the saves fill them (EQUIPMENT_SLOTS), each holding its one type.</summary>
        private static void EquipmentSlots(EquipmentManager equipment)
        {
            // Starts as default structs, one per EQUIPMENT_SLOTS entry.
            EquipmentManager.SlotConfigStruct[] slots = new EquipmentManager.SlotConfigStruct[EQUIPMENT_SLOTS.Length];
            for (int i = 0; i < slots.Length; i++)
            {
                // Boxes a copy of the struct so SceneBuilder.Set can change it, and the next steps
                // write the box back. Passing slots[i] directly would box a fresh copy each time,
                // and the change would be lost.
                object slot = slots[i];
                // Each slot accepts only its one type. For example, slot 7 gets a list holding
                // just Ready, and slots 0–2 each hold Weapon.
                SceneBuilder.Set(slot, "holdTypes", new System.Collections.Generic.List<ItemData.SlotTypeEnum> { EQUIPMENT_SLOTS[i] });
                slots[i] = (EquipmentManager.SlotConfigStruct)slot;
            }
            // The finished array replaces the manager's slotsConfig field.
            SceneBuilder.Set(equipment, "slotsConfig", slots);
        }

        /// <summary>The player character as its prefab: tag and layer Player, collider, kinematic body, agent, animator and components.</summary>
        private static GameObject PlayerCharacter(SceneBuilder scene)
        {
            // Tag and layer are both "Player". The animator comes from PlayerAnimator.
            GameObject player = CharacterBody(scene, "Player", "Player", PlayerAnimator());
            PlayerComponent component = player.AddComponent<PlayerComponent>();
            SceneBuilder.Set(component, "name", "Hero");
            player.AddComponent<InventoryInitializer>();
            player.AddComponent<Trader>();
            // A squared distance: 2.25 corresponds to 1.5 units.
            SceneBuilder.Set(player.AddComponent<ItemsCollector>(), "sqrDistanceToCollect", 2.25f);
            player.AddComponent<SmartObjects.SmartObjectsInteractor>();
            PlayerController controller = player.AddComponent<PlayerController>();
            // The player moves at 4 outside combat and 2.5 in combat.
            SceneBuilder.Set(controller, "normalMoveSpeed", 4f);
            SceneBuilder.Set(controller, "combatMoveSpeed", 2.5f);
            ((Transform)SceneBuilder.Get(component, "headPivot")).localPosition = new Vector3(0f, 1.7f, 0f);
            ((Transform)SceneBuilder.Get(component, "chestFrontPivot")).localPosition = new Vector3(0f, 1.3f, 0.3f);
            // Sets the local positions of the transforms already held in these PlayerComponent
            // fields, and aims each one through CamReference.
            CamReference(component, "normalCamPosReference", new Vector3(0f, 3.5f, -5f));
            CamReference(component, "normalCamLookAtReference", new Vector3(0f, 1.5f, 0f));
            CamReference(component, "combatDuelCamReference", new Vector3(2f, 2.5f, -3f));
            CamReference(component, "combatGangCamReference", new Vector3(0f, 5f, -5f));
            CamReference(component, "interactionCamPosReference", new Vector3(1.5f, 2f, -2.5f));
            return player;
        }

        private static void CamReference(PlayerComponent player, string field, Vector3 localPosition)
        {
            // The field must already hold a Transform, since the value is cast and used directly.
            Transform reference = (Transform)SceneBuilder.Get(player, field);
            reference.localPosition = localPosition;
            // Aims at a point 1.5 above where the player stands at build time, the same height as
            // normalCamLookAtReference's local offset.
            reference.LookAt(player.transform.position + Vector3.up * 1.5f);
        }

        /// <summary>The player's animator controller: the states the code compares by hash, the parameters it sets, and the
        /// animation events and state behaviours its combat waits for.</summary>
        private static AnimatorControllerData PlayerAnimator()
        {
            // The first AddLayer call gives the base layer. Locomotion, actions, falls, held
            // states and death all go there, while sword draw and sheathe go on UpperBody.
            AnimatorControllerData data = new AnimatorControllerData();
            AnimatorLayerData layer = data.AddLayer();
            // AddState takes the name, clip length in seconds, whether the state loops, and an
            // optional tag, as Action and Held use it.
            layer.AddState("Idle", 2f, true);
            layer.AddState("IdleCombat", 2f, true);
            layer.AddState("IdleToRun", 0.2f);
            layer.AddState("Run", 0.8f, true);
            layer.AddState("RunToIdle", 0.2f);
            // CombatRun is the only locomotion state with a tag, "CombatLocomotion".
            layer.AddState("CombatRun", 0.8f, true, "CombatLocomotion");
            // Idle starts to run only when Walking is on and InCombat is off. The added condition
            // must hold together with the one Move set.
            Move(layer, "Idle", "IdleToRun", "Walking", true).AddCondition(AnimatorConditionMode.IfNot, "InCombat");
            // An exit time of 1 means the transition leaves once the clip has played through.
            layer.AddTransition("IdleToRun", "Run").ExitTime(1f);
            Move(layer, "Run", "RunToIdle", "Walking", false);
            layer.AddTransition("RunToIdle", "Idle").ExitTime(1f);
            // The next four transitions switch between the normal and combat versions of idle and
            // run as InCombat flips. For example, with InCombat set while running, Run goes to
            // CombatRun.
            Move(layer, "Idle", "IdleCombat", "InCombat", true);
            Move(layer, "Run", "CombatRun", "InCombat", true);
            Move(layer, "IdleCombat", "Idle", "InCombat", false);
            Move(layer, "CombatRun", "Run", "InCombat", false);
            // Inside combat, Walking moves between IdleCombat and CombatRun, with no IdleToRun or
            // RunToIdle step.
            Move(layer, "IdleCombat", "CombatRun", "Walking", true);
            Move(layer, "CombatRun", "IdleCombat", "Walking", false);

            // Triggered by AttackTrigger. Re-entry from itself is allowed, so a new trigger
            // restarts the swing. At 0.3 s it raises "EffectiveAttackStart", and an
            // AttackAnimatorState behaviour is attached.
            Action(layer, "Attack", 0.9f, "AttackTrigger", true, "Attack").AddEvent(0.3f, "onAnimationEvent", "EffectiveAttackStart")
                .behaviours.Add(new AttackAnimatorState());
            Action(layer, "AttackQuickDraw", 0.9f, "AttackQuickDraw", true, "Attack").AddEvent(0.3f, "onAnimationEvent", "EffectiveAttackStart")
                .behaviours.Add(new AttackAnimatorState());
            // Tagged "Attack" like the two swings, but its only hook is the "SpecialAttackHit"
            // event at 0.5 s. It has no behaviour.
            Action(layer, "SpecialAttack", 1.2f, "SpecialAttack", true, "Attack").AddEvent(0.5f, "onAnimationEvent", "SpecialAttackHit");
            // Dodge cannot re-enter itself. Its evasion window runs from 0.1 s to 0.6 s of the 0.8
            // s clip, and it moves 3 forward on z through root motion.
            Action(layer, "Dodge", 0.8f, "Dodge", false).AddEvent(0.1f, "onAnimationEvent", "EvasionTimeStart").AddEvent(0.6f, "onAnimationEvent", "EvasionTimeEnd")
                .rootMotion = new Vector3(0f, 0f, 3f);
            Action(layer, "Parry", 0.8f, "Parry", true);
            Action(layer, "Hit", 0.6f, "GotHit", true);
            // "ShootArrow" fires at 0.1 s of a 0.5 s clip, and a BowShootingAnimatorState
            // behaviour is attached.
            Action(layer, "BowLongShooting", 0.5f, "BowLongShooting", true).AddEvent(0.1f, "onAnimationEvent", "ShootArrow")
                .behaviours.Add(new BowShootingAnimatorState());
            Action(layer, "Jump", 0.3f, "Jump", true);
            // When the jump clip ends, the state goes to Falling. From there, the FallShort bool
            // goes to the short landing, and Grounded goes straight to Idle.
            layer.AddTransition("Jump", "Falling").ExitTime(1f);
            layer.AddState("Falling", 0.5f, true);
            layer.AddState("FallShort", 0.3f);
            Move(layer, "Falling", "FallShort", "FallShort", true);
            Move(layer, "Falling", "Idle", "Grounded", true);
            layer.AddTransition("FallShort", "Idle").ExitTime(1f);
            // Held states stay while their bool is on and leave when it goes off. BowLongPreparing
            // also carries a BowPreparingAnimatorState behaviour.
            Held(layer, "Stun", "IsStun");
            Held(layer, "KiPowerInvokation", "KiPowerInvoking");
            Held(layer, "BowLongPreparing", "BowLongPreparing").behaviours.Add(new BowPreparingAnimatorState());
            Held(layer, "Defend", "DefendBool");
            layer.AddState("Death", 2f);
            // Any state goes to Death while DyingBool is on. Self re-entry is off, so Death does
            // not restart on every frame the bool stays set.
            layer.AddTransition(null, "Death").AddCondition(AnimatorConditionMode.If, "DyingBool").canTransitionToSelf = false;
            // Clearing DyingBool returns the character from Death to Idle.
            Move(layer, "Death", "Idle", "DyingBool", false);
            // Victory and Defeat are looping states with no transitions of their own here.
            layer.AddState("Victory", 2f, true);
            layer.AddState("Defeat", 2f, true);

            // The upper-body layer sits in Empty until DrawSword or SheatheSword is set.
            AnimatorLayerData upper = data.AddLayer("UpperBody");
            upper.AddState("Empty", 1f, true);
            Move(upper, "Empty", "SwordDraw", "DrawSword", true);
            // "SwordDrawn" fires at 0.3 s of 0.5 s, and the state returns to Empty when the clip
            // ends.
            upper.AddState("SwordDraw", 0.5f).AddEvent(0.3f, "onAnimationEvent", "SwordDrawn");
            upper.AddTransition("SwordDraw", "Empty").ExitTime(1f);
            Move(upper, "Empty", "SwordSheathe", "SheatheSword", true);
            upper.AddState("SwordSheathe", 0.6f).AddEvent(0.4f, "onAnimationEvent", "SwordSheated");
            // Unlike the draw, the sheathe returns only after the clip ends and SheatheSword has
            // been cleared.
            upper.AddTransition("SwordSheathe", "Empty").ExitTime(1f).AddCondition(AnimatorConditionMode.IfNot, "SheatheSword");
            return data;
        }

        // A transition on a bool parameter.
        private static AnimatorTransitionData Move(AnimatorLayerData layer, string from, string to, string parameter, bool value)
        {
            // Blends over 0.1 s. A true value tests If, a false value tests IfNot. Callers may add
            // more conditions to the returned transition.
            return layer.AddTransition(from, to, 0.1f).AddCondition(value ? AnimatorConditionMode.If : AnimatorConditionMode.IfNot, parameter);
        }

        // A one-shot state entered from any state on its parameter, back to the idle of the combat mode when it ends.
        private static AnimatorStateData Action(AnimatorLayerData layer, string state, float length, string parameter, bool trigger, string tag = "")
        {
            // Non-looping, with an optional tag. Attack, AttackQuickDraw and SpecialAttack share
            // the tag "Attack".
            AnimatorStateData data = layer.AddState(state, length, false, tag);
            // A null source means entry from any state. Whether the state may interrupt itself
            // follows the trigger flag.
            layer.AddTransition(null, state).AddCondition(AnimatorConditionMode.If, parameter).canTransitionToSelf = trigger;
            // When the clip ends there are two exits, and exactly one matches: IdleCombat if
            // InCombat is on, Idle if it is off.
            layer.AddTransition(state, "IdleCombat", 0.1f).ExitTime(1f).AddCondition(AnimatorConditionMode.If, "InCombat");
            layer.AddTransition(state, "Idle", 0.1f).ExitTime(1f).AddCondition(AnimatorConditionMode.IfNot, "InCombat");
            return data;
        }

        // A looping state held while its bool is on.
        private static AnimatorStateData Held(AnimatorLayerData layer, string state, string parameter)
        {
            // Loops with a 1 s length until its bool goes off.
            AnimatorStateData data = layer.AddState(state, 1f, true);
            // Any state enters on the bool, with self re-entry off so holding the bool does not
            // restart the loop.
            layer.AddTransition(null, state).AddCondition(AnimatorConditionMode.If, parameter).canTransitionToSelf = false;
            // Leaves as soon as the bool is off, to IdleCombat or Idle depending on InCombat.
            Move(layer, state, "IdleCombat", parameter, false).AddCondition(AnimatorConditionMode.If, "InCombat");
            Move(layer, state, "Idle", parameter, false).AddCondition(AnimatorConditionMode.IfNot, "InCombat");
            return data;
        }

        /// <summary>The HUD with its debug window, the pause, notification and defeat windows of a level's UI root.</summary>
        private static void LevelWindows(SceneBuilder scene, UIManager ui)
        {
            UIHudWindow hud = scene.Window<UIHudWindow>(ui, UIEnumIdentifier.UIHudWindow);
            // With the slot layout above this value is 7, so the HUD's ready items line up with
            // equipment slots 7–10.
            SceneBuilder.Set(hud, "firstReadyItemSlot", FIRST_READY_SLOT);
            SceneBuilder.Set(hud, "ui3dItemIconPrefab", ItemIconPrefab(scene, hud.transform));
            UIHudExtendedDialogueComponent extendedDialogue = Part<UIHudExtendedDialogueComponent>(scene, hud, "extendedDialogue");
            SceneBuilder.Button(extendedDialogue.gameObject, extendedDialogue, "OnTap");
            // The extended dialogue stays hidden until the HUD shows it. Tapping it calls its own
            // OnTap.
            extendedDialogue.gameObject.SetActive(false);
            Part<UIGrid>(scene, hud, "uiActiveEffectsGrid");
            Part<UIBlockIcon>(scene, hud, "blockIcon");
            UICinematicBarComponent bars = Part<UICinematicBarComponent>(scene, hud, "uiCinematicsBarComponent");
            // Each bar waits above (or below) the screen's 720 high root and slides 80 in.
            foreach ((string field, float side) in new[] { ("topCinematicBar", 1f), ("bottonCinematicBar", -1f) })
            {
                TweenPosition bar = Part<TweenPosition>(scene, bars, field);
                // Sets the tween start and the bar's current position together. The top bar goes
                // from y 400 to 320 and the bottom bar from -400 to -320.
                bar.from = bar.transform.localPosition = new Vector3(0f, 400f * side, 0f);
                bar.to = new Vector3(0f, 320f * side, 0f);
                bar.duration = 0.5f;
                // Left disabled so the slide does not run when the scene starts.
                bar.enabled = false;
            }
            // Four options, the same count as the four Ready slots.
            SlidableButton(scene, hud, "readyItemsSlidableButton", 4);
            ((UISlidableButton)SceneBuilder.Get(hud, "readyItemsSlidableButton")).transform.SetParent(((GameObject)SceneBuilder.Get(hud, "readyItemsContainer")).transform, false);
            SlidableButton(scene, hud, "kipowersSlidableButton", 4);
            ((UILabel)SceneBuilder.Get(hud, "levelLabel")).transform.SetParent(((GameObject)SceneBuilder.Get(hud, "levelUpContainer")).transform, false);
            SceneBuilder.Hide(hud, "levelUpContainer");
            // Each collider or button field is wired to the HUD method named beside it. The method
            // names are plain strings and must match exactly.
            SceneBuilder.Button(hud, "buttonPauseCollider", "ButtonPauseOnClick");
            SceneBuilder.Button(hud, "buttonPlayerSheetCollider", "ButtonPlayerBustOnClick");
            SceneBuilder.Button(hud, "buttonHackCollider", "ButtonHackOnClick");
            SceneBuilder.Button(hud, "buttonChangeWeapon", "OnChangeWeaponButtonClick");
            SceneBuilder.Button(hud, "buttonExiteCombat", "OnExitCombatButtonClicked");

            // The placeholder object becomes a prefab with a UILabel, and its label field points
            // at that same object's label.
            UIMoneyEarnedComponent moneyEarned = HudPrefab(hud, "moneyEarnedPrefab", typeof(UILabel), typeof(UIMoneyEarnedComponent)).GetComponent<UIMoneyEarnedComponent>();
            SceneBuilder.Set(moneyEarned, "label", moneyEarned.GetComponent<UILabel>());
            SceneBuilder.Set(moneyEarned, "duration", 1f);
            SceneBuilder.Set(moneyEarned, "startSpeed", 100f);
            SceneBuilder.Set(moneyEarned, "offSetY", 0.05f);
            HudPrefab(hud, "floatingTextPrefab", typeof(UIHudFloatingText));
            HudPrefab(hud, "combatSpritePrefab", typeof(UIHudCombatSprites));
            // The parry icon prefab's tap calls the HUD's ParryIconOnClick.
            UIButton parryIcon = SceneBuilder.Button(HudPrefab(hud, "parryIconPrefab", typeof(UIParryIcon)), hud, "ParryIconOnClick");
            // The first parameter of the first click delegate is set to the icon object, so the
            // handler is told which icon was tapped.
            parryIcon.onClick[0].parameters[0].obj = parryIcon.gameObject;
            SceneBuilder.Hide(parryIcon.GetComponent<UIParryIcon>(), "perfectUiGameObject", "confirmedUiGameObject");
            // The duel parry icon is a separate prefab with no button wiring here.
            HudPrefab(hud, "duelParryIconPrefab", typeof(UIParryIcon));
            // The dialogue bubble: a label for its text and a collider on its background for taps, on the UI layer.
            UIHudSimpleDialogueComponent bubble = HudPrefab(hud, "simpleDialoguePrefab", typeof(UIHudSimpleDialogueComponent)).GetComponent<UIHudSimpleDialogueComponent>();
            SceneBuilder.Set(bubble, "uiHudWindow", hud);
            ((GameObject)SceneBuilder.Get(bubble, "simpleDialogueText")).AddComponent<UILabel>();
            GameObject bubbleBackground = ((UIWidget)SceneBuilder.Get(bubble, "simpleDialogueBackground")).gameObject;
            bubbleBackground.AddComponent<BoxCollider>();
            bubbleBackground.layer = LayerMask.NameToLayer("UI");
            HudPrefab(hud, "smartObjectIconPrefab", typeof(UIWidget), typeof(UIFollowTargetCustom), typeof(UISmartObjectIcon));
            HudPrefab(hud, "uiActiveEffectPrefab", typeof(UIWidget), typeof(UIActiveEffect));

            // One child per method name, each named after the method and calling that method on
            // the debug window.
            UIDebugWindow debug = scene.Window<UIDebugWindow>(ui, UIEnumIdentifier.UIDebugWindow);
            foreach (string method in new[] { "ChangeCameraModeViews", "SetJoystic", "SetTouch", "AddKi", "SubtractKi", "AddMon", "SubtractMon",
                "AddXp", "AddCharm", "UnlockSkills", "OnSaveClick", "addToTimeScale", "subtractTimeScale", "resetTimeScale", "OnRestartButtonClick" })
            {
                SceneBuilder.Button(scene.Object(method, debug.transform), debug, method);
            }
            // Placed directly under the UI root, outside the debug window.
            scene.Object("TimeTeste", ui.transform, typeof(TimeTeste));

            UIPauseWindow pause = scene.Window<UIPauseWindow>(ui, UIEnumIdentifier.UIPauseWindow);
            SceneBuilder.Button(pause, "resumeGameButton", "ButtonCloseOnClick");
            SceneBuilder.Button(scene.Object("ButtonRestart", pause.transform), pause, "ButtonRestartOnClick");
            SceneBuilder.Button(scene.Object("ButtonMainMenu", pause.transform), pause, "ButtonMainMenuOnClick");
            SceneBuilder.Button(scene.Object("ButtonHelp", pause.transform), pause, "ButtonHelpOnClick");
            // The slider comes from the pause window's own field. Each change calls
            // OnMasterVolumeChange.
            UISlider volume = (UISlider)SceneBuilder.Get(pause, "masterVolumeSlider");
            EventDelegate.Add(volume.onChange, new EventDelegate(pause, "OnMasterVolumeChange"));
            // A 400-wide foreground sprite becomes the slider's fill through its mFG field.
            UISprite volumeBar = scene.Object("Foreground", volume.transform, typeof(UISprite)).GetComponent<UISprite>();
            volumeBar.width = 400;
            SceneBuilder.Set(volume, "mFG", volumeBar);

            // Looked up, not created. Passing true also searches inactive children of the UI root.
            UINotifyWindow notify = ui.GetComponentInChildren<UINotifyWindow>(true);
            Part<UICenterScroll>(scene, notify, "forfeitCenterScroll");
            Part<UIGrid>(scene, notify, "forfeitSlotsGrid");
            // An empty slot array to start with.
            SceneBuilder.Set(notify, "forfeitSlots", new UIForfeitPopUpSlot[0]);
            // The Yes and No buttons are children of forfeitPopUpContainer and call the matching
            // notify window handlers.
            SceneBuilder.Button(scene.Object("ButtonYes", ((GameObject)SceneBuilder.Get(notify, "forfeitPopUpContainer")).transform), notify, "OnForfeitPopUpResponseYes");
            SceneBuilder.Button(scene.Object("ButtonNo", ((GameObject)SceneBuilder.Get(notify, "forfeitPopUpContainer")).transform), notify, "OnForfeitPopUpResponseNo");
            SceneBuilder.Button(notify, "forfeitScrollViewLeftArrow", "OnForfeitLeftArrowClick");
            SceneBuilder.Button(notify, "forfeitScrollViewRightArrow", "OnForfeitRightArrowClick");
            UISimplePushNotification push = Part<UISimplePushNotification>(scene, notify, "uiSimplePushNotification");
            // Displacement 400 at velocity 8 for the sliding notification.
            SceneBuilder.Set(push, "notificationDisplacement", 400f);
            SceneBuilder.Set(push, "notificationDisplacementVelocity", 8f);
            // The field's existing list is kept. Records returns an Array, so its elements are
            // added to that list one by one rather than replacing it.
            System.Collections.IList starts = (System.Collections.IList)SceneBuilder.Get(push, "startPositions");
            foreach (object start in Records(push, "startPositions", new[]
            {
                new object[] { "positionTransform", PushStart(scene, push, "StartLeft", -840f), "directionID", UISimplePushNotification.SimpleNotificationStartPosition.Left },
                new object[] { "positionTransform", PushStart(scene, push, "StartRight", 840f), "directionID", UISimplePushNotification.SimpleNotificationStartPosition.Right }
            }))
            {
                starts.Add(start);
            }

            UIDefeatedWindow defeated = scene.Window<UIDefeatedWindow>(ui, UIEnumIdentifier.UIDefeatedWindow);
            // The restart and continue buttons call the defeated window's matching handlers.
            SceneBuilder.Button(defeated, "buttonRestart", "ButtonRestartOnClick");
            SceneBuilder.Button(defeated, "buttonContinue", "ButtonContinueOnClick");
        }

        private static Transform PushStart(SceneBuilder scene, UISimplePushNotification push, string name, float x)
        {
            // A child of the push notification object, at local (x, 200, 0).
            Transform start = scene.Object(name, push.transform).transform;
            start.localPosition = new Vector3(x, 200f, 0f);
            return start;
        }

        /// <summary>A HUD prefab: the placeholder object of its field moved to the prefab holder, with the given components.</summary>
        private static GameObject HudPrefab(UIHudWindow hud, string field, params Type[] components)
        {
            // The field has to hold a GameObject placeholder. The placeholder keeps its name, is
            // moved under the inactive holder, and receives the listed components.
            GameObject prefab = (GameObject)SceneBuilder.Get(hud, field);
            return Prefab(null, prefab, components);
        }

        /// <summary>A HUD slidable button, pressed and slid onto one of its options, each a widget with its sprites and tweens;
        /// a confirmed option cools down for the HUD's 1.5 s.</summary>
        private static void SlidableButton(SceneBuilder scene, UIHudWindow hud, string field, int options)
        {
            UISlidableButton button = Part<UISlidableButton>(scene, hud, field);
            // A confirmed option waits 1.5 s before the button can be used again.
            SceneBuilder.Set(button, "cooldownTime", 1.5f);
            GameObject drag = scene.Object("ButtonDrag", button.transform, typeof(UIWidget), typeof(BoxCollider), typeof(UISociableDragAndDrop));
            // The drag handle returns to its default position when released.
            SceneBuilder.Set(drag.GetComponent<UISociableDragAndDrop>(), "goToDefaultPositionOnRelease", true);
            SceneBuilder.Set(button, "dragAndDropInput", drag.GetComponent<UISociableDragAndDrop>());
            UISlidableButtonOption[] list = new UISlidableButtonOption[options];
            for (int i = 0; i < options; i++)
            {
                // Options are named Option0, Option1 and so on, each starting with its alpha and
                // position tweens disabled.
                GameObject option = scene.Object("Option" + i, button.transform, typeof(UIWidget), typeof(TweenAlpha), typeof(TweenPosition), typeof(UISlidableButtonOption));
                option.GetComponent<TweenAlpha>().enabled = false;
                option.GetComponent<TweenPosition>().enabled = false;
                list[i] = option.GetComponent<UISlidableButtonOption>();
            }
            SceneBuilder.Set(button, "options", list);
        }

        /// <summary>A new T on owner's GameObject field placeholder, or on a child named after the field and wired to it.</summary>
        private static T Part<T>(SceneBuilder scene, MonoBehaviour owner, string field) where T : Component
        {
            // Three cases follow: a GameObject placeholder, an existing T, and anything else.
            object value = SceneBuilder.Get(owner, field);
            if (value is GameObject)
            {
                // The component is added to the placeholder object. The field keeps holding the
                // GameObject, not the new component.
                return ((GameObject)value).AddComponent<T>();
            }
            if (value is T)
            {
                // An existing component is returned as it is, and nothing new is made.
                return (T)value;
            }
            // Otherwise a child named after the field is created under the owner with a T, and the
            // field is set to it.
            T part = scene.Object(field, owner.transform, typeof(T)).GetComponent<T>();
            SceneBuilder.Set(owner, field, part);
            return part;
        }
    }
}
