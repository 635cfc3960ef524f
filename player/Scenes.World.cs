// World objects and hazards of Level_001, the rock puzzle of Level_X1_Nightmare, and the arena of Ako_Dojo.
using System;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// World positions of the built objects, with y 0 at ground level. ARENA_CENTER and
        /// ROCK_PUZZLE_POSITION hold the same point, (-2, 0, -7), but they are used in different
        /// scenes, so they never meet. The Level_001 positions are kept apart from one another.
        /// </summary>
        public static readonly Vector3 PRESSURE_PLATE_POSITION = new Vector3(-2f, 0f, -3f);
        public static readonly Vector3 GATE_POSITION = new Vector3(0f, 0f, -7f);
        public static readonly Vector3 FALLING_PLATFORM_POSITION = new Vector3(5f, 0f, -10f);
        public static readonly Vector3 KILL_ZONE_POSITION = new Vector3(8f, 0f, -6f);
        public static readonly Vector3 RESTRICTED_AREA_POSITION = new Vector3(-1.5f, 0f, 1.5f);
        public static readonly Vector3 ROCKS_POSITION = new Vector3(-8f, 0f, -3f);
        public static readonly Vector3 PLATFORM_WARNING_POSITION = new Vector3(4f, 0f, -7f);
        public static readonly Vector3 ROCK_PUZZLE_POSITION = new Vector3(-2f, 0f, -7f);
        public static readonly Vector3 FOOTBRIDGE_POSITION = new Vector3(-7f, 0f, -8f);
        public static readonly Vector3 SLIDING_WALL_POSITION = new Vector3(-7f, 0f, 2f);
        public static readonly Vector3 ARENA_CENTER = new Vector3(-2f, 0f, -7f);
        public static readonly Vector3 PASSAGE_ZONE_POSITION = new Vector3(-4.5f, 0f, -0.5f);

        /// <summary>
        /// Chooses what to build by comparing the active scene's name with the GameState.STATE
        /// member names. Any other scene gets no world objects. Within Level_001 the order matters:
        /// SlidingWall must run before PassageCinematic, which looks up the wall's displacer and
        /// its child named "Wall".
        /// </summary>
        static partial void LevelWorld(SceneBuilder scene, UIManager ui, GameObject player)
        {
            string level = SceneManager.GetActiveScene().name;
            if (level == GameState.STATE.Level_001.ToString())
            {
                GateWithPressurePlate(scene);
                FallingPlatform(scene);
                Rocks(scene);
                Volume(scene, "KillZone", KILL_ZONE_POSITION, typeof(GreatFallVerifyerComponent));
                // The restricted area is tied to this player's PlayerController, so the player
                // object passed in must carry one. vectorToAddOnHitPosition is set to 1.5.
                RestrictedAreaComponent area = Volume(scene, "RestrictedArea", RESTRICTED_AREA_POSITION, typeof(RestrictedAreaComponent)).GetComponent<RestrictedAreaComponent>();
                SceneBuilder.Set(area, "characterToRestrict", player.GetComponent<PlayerController>());
                SceneBuilder.Set(area, "vectorToAddOnHitPosition", 1.5f);
                TriggerNotificationByCollision warning = Volume(scene, "PlatformWarning", PLATFORM_WARNING_POSITION, typeof(TriggerNotificationByCollision)).GetComponent<TriggerNotificationByCollision>();
                // GetMask returns an int, so it is cast here so that the value handed over is a
                // LayerMask.
                SceneBuilder.Set(warning, "layerMask", (LayerMask)LayerMask.GetMask("Player"));
                SceneBuilder.Set(warning, "destroyOnCollision", true);
                SceneBuilder.Set(warning, "text", "The planks ahead are rotten.");
                SceneBuilder.Set(warning, "time", 2f);
                // The enum type is taken from the runtime type of the field's current value, so
                // "Top" is parsed without naming that type here. Enum.Parse throws
                // ArgumentException if the enum has no member "Top".
                SceneBuilder.Set(warning, "type", Enum.Parse(SceneBuilder.Get(warning, "type").GetType(), "Top"));
                Footbridge(scene);
                SlidingWall(scene);
                PassageCinematic(scene);
            }
            else if (level == GameState.STATE.Level_X1_Nightmare.ToString())
            {
                RockPuzzle(scene);
            }
            else if (level == GameState.STATE.Ako_Dojo.ToString())
            {
                Arena(scene, ui);
                ArenaEvents(scene, player);
            }
        }

        /// <summary>The dojo's arena: its menu window, the controller with two gang fight waves and a duel, spectators around.</summary>
        private static void Arena(SceneBuilder scene, UIManager ui)
        {
            // The menu window comes from the UI manager, and its three buttons are built as
            // children of it. Each button is bound to the window method whose name is given.
            UIArenaMenuWindow menu = scene.Window<UIArenaMenuWindow>(ui, UIEnumIdentifier.UIArenaMenuWindow);
            SceneBuilder.Button(scene.Object("ButtonSurvival", menu.transform), menu, "ButtonSurvivalOnClick");
            SceneBuilder.Button(scene.Object("ButtonDuel", menu.transform), menu, "ButtonDuelOnClick");
            SceneBuilder.Button(scene.Object("ButtonUltimate", menu.transform), menu, "ButtonUltimateOnClick");

            // A single Ronin object is shared as the prefab of every wave, so each spawner copies
            // the same source.
            GameObject ronin = Prefab(null, Enemy(scene, "Ronin", ARENA_CENTER));
            ArenaModeController arena = scene.Object("ArenaModeController", null, typeof(ArenaModeController)).GetComponent<ArenaModeController>();
            SceneBuilder.Set(arena, "timeBetweenWaves", 2f);
            // Two gang fight waves, one Ronin and then two, followed 2 s apart by a separate list
            // holding a single one-Ronin duel.
            SceneBuilder.Set(arena, "gangFightWaves", new[] { Wave(scene, arena, "Wave1", ronin, 1), Wave(scene, arena, "Wave2", ronin, 2) });
            SceneBuilder.Set(arena, "duelWaves", new[] { Wave(scene, arena, "Duel1", ronin, 1) });
            for (int i = 0; i < 4; i++)
            {
                GameObject spectator = scene.Object("Spectator" + i, null, typeof(Animator), typeof(SpectatorLookAt));
                // The spectators stand 10 m from the centre at 45°, 135°, 225° and 315°. For i =
                // 0, (0, 0, 10) turned 45° about Y gives about (7.07, 0, 7.07), which places the
                // spectator near (5.07, 0, 0.07).
                spectator.transform.position = ARENA_CENTER + Quaternion.Euler(0f, 90f * i + 45f, 0f) * new Vector3(0f, 0f, 10f);
            }
        }

        /// <summary>A wave: a spawner of count copies of the prefab on spawn points around the arena's centre.</summary>
        private static SpawnerComponent Wave(SceneBuilder scene, ArenaModeController arena, string name, GameObject prefab, int count)
        {
            SpawnerComponent spawner = scene.Object(name, arena.transform, typeof(SpawnerComponent)).GetComponent<SpawnerComponent>();
            spawner.transform.position = ARENA_CENTER;
            // Spawn points are spread evenly on a 4 m circle. For count 2 the angles are 0° and
            // 180°, which puts the points at (-2, 0, -3) and (-2, 0, -11). For count 1 the single
            // point is (-2, 0, -3). A count of 0 gives empty arrays, and the loop never divides.
            Transform[] points = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = scene.Object("SpawnPoint" + i, spawner.transform).transform;
                points[i].position = ARENA_CENTER + Quaternion.Euler(0f, 360f / count * i, 0f) * new Vector3(0f, 0f, 4f);
            }
            // ConvertAll builds one prefab entry per spawn point, so objectsToSpawn and
            // spawnPoints always have the same length.
            SceneBuilder.Set(spawner, "objectsToSpawn", Array.ConvertAll(points, point => prefab));
            SceneBuilder.Set(spawner, "spawnPoints", points);
            return spawner;
        }

        /// <summary>A 3x2x3 m trigger volume standing on the ground, out of the taps' raycasts, with the given components.</summary>
        private static GameObject Volume(SceneBuilder scene, string name, Vector3 position, params Type[] components)
        {
            return Zone(scene, name, position, null, components);
        }

        /// <summary>An animation holding one clip of the given name, its default clip.</summary>
        private static AnimationClip Clip(GameObject owner, string name)
        {
            AnimationClip clip = new AnimationClip { name = name, length = 1f };
            // An existing Animation is reused, so each further call on the same owner adds another
            // clip and makes the newest clip the default.
            Animation animation = owner.GetComponent<Animation>() ?? owner.AddComponent<Animation>();
            animation.AddClip(clip, name);
            animation.clip = clip;
            return clip;
        }

        /// <summary>A pressure plate for the player and the gate it opens through its TriggeredGateController after a delay.</summary>
        private static void GateWithPressurePlate(SceneBuilder scene)
        {
            GameObject plate = Volume(scene, "PressurePlate", PRESSURE_PLATE_POSITION);
            // The plate keeps the full 2 m height but shrinks to 1.5 m square, so the player must
            // step near its centre.
            plate.GetComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1.5f);
            Clip(plate, "Take 001");
            PressurePlateComponent pressurePlate = plate.AddComponent<PressurePlateComponent>();
            // The tag list is restricted to the player, so only the player presses the plate.
            SceneBuilder.Set(pressurePlate, "tags", new[] { Tags.Player });

            GameObject gate = Volume(scene, "Gate", GATE_POSITION, typeof(GateComponent));
            GateComponent gateComponent = gate.GetComponent<GateComponent>();
            SceneBuilder.Set(gateComponent, "openAutomatically", false);
            SceneBuilder.Set(gateComponent, "tags", new[] { Tags.Player });
            foreach (string side in new[] { "Left", "Right" })
            {
                // The two door halves are each 1.5 m wide and sit at ±0.75 m, so they meet at the
                // gate's centre and together span 3 m. Their 3 m height centred at 1.5 m puts
                // their bottom at ground level.
                GameObject door = scene.Object("Str_Portal_" + side + "_Model", gate.transform);
                door.AddComponent<BoxCollider>().size = new Vector3(1.5f, 3f, 0.3f);
                door.transform.localPosition = new Vector3(side == "Left" ? -0.75f : 0.75f, 1.5f, 0f);
                SceneBuilder.Set(gateComponent, side == "Left" ? "leftGate" : "rightGate", door);
                SceneBuilder.Set(gateComponent, side == "Left" ? "leftGameAnimationName" : "rightGateAnimationName", Clip(door, "Gate_Open_" + side));
            }
            // The controller sits on the gate and listens to this plate only. Because
            // openAutomatically is off, the gate waits for the plate and then opens 1 s later.
            TriggeredGateController controller = gate.AddComponent<TriggeredGateController>();
            SceneBuilder.Set(controller, "delay", 1f);
            SceneBuilder.Set(controller, "pressurePlates", new[] { pressurePlate });
        }

        /// <summary>A platform of four planks that falls, after its resistance time, once the player steps on it.</summary>
        private static void FallingPlatform(SceneBuilder scene)
        {
            GameObject platform = Volume(scene, "FallingPlatform", FALLING_PLATFORM_POSITION, typeof(PlatformFallComponent), typeof(TriggerEventComponent));
            PlatformFallComponent fall = platform.GetComponent<PlatformFallComponent>();
            // fullHealth 100 and resistance 1.5 are set directly on public fields.
            fall.resistance = 1.5f;
            fall.fullHealth = 100f;
            for (int i = 0; i < 4; i++)
            {
                GameObject plank = scene.Object("Plank" + i, platform.transform, typeof(BoxCollider), typeof(Rigidbody));
                plank.tag = Tags.Ground.ToString();
                plank.layer = LayerMask.NameToLayer("Ground");
                // The four 1.5 m planks form a 2×2 grid at x ±0.75 and z ±0.75, covering the 3 m
                // square under the volume. Their 0.2 m thickness, centred at -0.1, puts their tops
                // at ground level.
                plank.transform.localPosition = new Vector3(i % 2 == 0 ? -0.75f : 0.75f, -0.1f, i < 2 ? -0.75f : 0.75f);
                plank.GetComponent<BoxCollider>().size = new Vector3(1.5f, 0.2f, 1.5f);
            }
            // The trigger calls FallPlatform on the fall component when an object tagged Player
            // enters.
            platform.GetComponent<TriggerEventComponent>().AddTriggerEvent(fall, "FallPlatform", new[] { Tags.Player.ToString() }, false, true, TriggerEventComponent.triggerType.Enter);
        }

        /// <summary>Rocks held up the slope until the player enters their trigger, then rolled down it.</summary>
        private static void Rocks(SceneBuilder scene)
        {
            GameObject rocks = scene.Object("Rocks", null, typeof(RocksComponent));
            // The rocks start 4 m behind the trigger in −X and 3 m up, at (-12, 3, -3). Their
            // direction of +X sends them toward the trigger zone.
            rocks.transform.position = ROCKS_POSITION + new Vector3(-4f, 3f, 0f);
            RocksComponent component = rocks.GetComponent<RocksComponent>();
            component.direction = Vector3.right;
            component.intensity = 20f;
            for (int i = 0; i < 3; i++)
            {
                GameObject rock = scene.Object("Rock" + i, rocks.transform, typeof(SphereCollider), typeof(Rigidbody));
                // Three 50 kg rocks are lined up 1 m apart across the slope, at z -1, 0 and 1.
                rock.transform.localPosition = new Vector3(0f, 0f, i - 1f);
                rock.GetComponent<Rigidbody>().mass = 50f;
            }
            // Entering the trigger at ROCKS_POSITION calls runAction on the rocks component, which
            // is what releases them.
            Volume(scene, "RocksTrigger", ROCKS_POSITION, typeof(TriggerEventComponent)).GetComponent<TriggerEventComponent>()
                .AddTriggerEvent(component, "runAction", new[] { Tags.Player.ToString() }, false, true, TriggerEventComponent.triggerType.Enter);
        }

        /// <summary>A footbridge over the path: while the player walks under it, its deck is out of the taps' raycasts.</summary>
        private static void Footbridge(SceneBuilder scene)
        {
            GameObject deck = scene.Object("FootbridgeDeck", null, typeof(BoxCollider));
            deck.tag = Tags.Ground.ToString();
            deck.layer = LayerMask.NameToLayer("Ground");
            // The deck is tagged and layered as ground 2.5 m above the footbridge volume. The
            // volume itself is what the FootbridgeComponent watches.
            deck.transform.position = FOOTBRIDGE_POSITION + new Vector3(0f, 2.5f, 0f);
            deck.GetComponent<BoxCollider>().size = new Vector3(2f, 0.2f, 6f);
            SceneBuilder.Set(Volume(scene, "Footbridge", FOOTBRIDGE_POSITION, typeof(FootbridgeComponent)).GetComponent<FootbridgeComponent>(), "footbridgeGameObject", deck);
        }

        /// <summary>A wall that an ObjectDisplacer slides aside once the player comes near it.</summary>
        private static void SlidingWall(SceneBuilder scene)
        {
            GameObject displacer = Volume(scene, "SlidingWall", SLIDING_WALL_POSITION, typeof(ObjectDisplacer));
            Transform wall = scene.Object("Wall", displacer.transform, typeof(BoxCollider)).transform;
            // The wall stands 2 m behind the displacer's origin. Its open target is 3 m along +X,
            // exactly the wall's width, so the slide clears the whole opening.
            wall.localPosition = new Vector3(0f, 1.5f, -2f);
            wall.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 0.3f);
            Transform aside = scene.Object("WallOpen", displacer.transform).transform;
            aside.localPosition = new Vector3(3f, 1.5f, -2f);
            ObjectDisplacer component = displacer.GetComponent<ObjectDisplacer>();
            // The single movement is given as name/value pairs, and Records turns it into the
            // displacer's movement records.
            SceneBuilder.Set(component, "movements", Records(component, "movements", new[] { new object[] { "transformToMove", wall, "target", aside, "speed", 2f } }));
            SceneBuilder.Set(component, "oneShot", true);
            // The slide plays once, and only on contact with the Player layer.
            SceneBuilder.Set(component, "playByCollision", true);
            SceneBuilder.Set(component, "collisionLayerMask", (LayerMask)LayerMask.GetMask("Player"));
        }

        /// <summary>The passage cinematic beside the sliding wall: the camera let go fades to a view of the wall, which slides aside with
        /// a grinding sound; the arrow turns to the level's end, the level's spawn moves by the wall, and the bird view takes the camera back.</summary>
        private static void PassageCinematic(SceneBuilder scene)
        {
            GameObject zone = Zone(scene, "PassageCinematic", PASSAGE_ZONE_POSITION, null, typeof(GameActionsComposer));
            SceneBuilder.Set(zone.GetComponent<GameActionsComposer>(), "activateOnTriggerEnter", true);
            SceneBuilder.Set(zone.GetComponent<GameActionsComposer>(), "manualCameraAnimationModeChange", true);
            GameObject steps = scene.Object("Steps", zone.transform, typeof(GameAction), typeof(GroupGameAction));
            // Find must return the sliding wall's displacer. It runs before this method adds
            // another ObjectDisplacer to its own step, and it relies on the wall child having been
            // named "Wall" in SlidingWall.
            ObjectDisplacer displacer = scene.Find<ObjectDisplacer>();
            Transform wall = displacer.transform.Find("Wall");
            Transform view = scene.Object("WallView", zone.transform).transform;
            // The camera view stands 4 m to the side, 3 m up and 5 m back from the wall, and is
            // turned to face it.
            view.position = wall.position + new Vector3(4f, 3f, -5f);
            view.LookAt(wall.position);
            PlayerSpawnerComponent spawner = scene.Find<PlayerSpawnerComponent>();
            Transform byTheWall = scene.Object("SpawnPosition_Wall", spawner.transform).transform;
            byTheWall.position = SLIDING_WALL_POSITION;
            // Only the first existing spawn position is kept, and the wall spawn is added as index
            // 1, which is the index SpawnByTheWall selects. The existing array must have at least
            // one entry, or the indexing throws.
            SceneBuilder.Set(spawner, "spawnPositions", new[] { ((Transform[])SceneBuilder.Get(spawner, "spawnPositions"))[0], byTheWall });

            // The steps are created as children of Steps in the order the summary describes, from
            // releasing the camera to the bird view.
            SceneBuilder.Set(Step<SetCameraAnimationModeGameAction>(scene, steps, "CameraLetGo"), "to", true);
            PassageFade(scene, steps, "FadeOut", 0f, 1f);
            MoveTransformGameAction toWall = Step<MoveTransformGameAction>(scene, steps, "CameraToWall");
            SceneBuilder.Set(toWall, "transformToMove", scene.Find<CameraController>().transform);
            SceneBuilder.Set(toWall, "target", view);
            // The camera jumps to the view in 0.2 s while the screen is fully faded out. That move
            // falls between the two 0.5 s fades.
            SceneBuilder.Set(toWall, "time", 0.2f);
            PassageFade(scene, steps, "FadeIn", 1f, 0f);
            PlaySoundEffectGameAction grind = Step<PlaySoundEffectGameAction>(scene, steps, "StoneGrinds");
            SceneBuilder.Set(grind, "audioClipToPlay", Resources.Load<AudioClip>("Audio/World/wall_slide"));
            SceneBuilder.Set(grind, "soundPositionReference", wall);
            // The step slides the wall with a displacer of its own, moving it as the wall's does, so that it hears its own slide only, not the lesson's nor the player's.
            ObjectDisplacerGameAction slides = Step<ObjectDisplacerGameAction>(scene, steps, "WallSlides");
            ObjectDisplacer own = slides.gameObject.AddComponent<ObjectDisplacer>();
            // The copied movements come from the wall's displacer, so the step moves the same wall
            // to the same target at the same speed.
            SceneBuilder.Set(own, "movements", SceneBuilder.Get(displacer, "movements"));
            SceneBuilder.Set(slides, "objectDisplacer", own);
            // The level's CheckPoint must carry an ArrowCheckpoint, or the step receives no arrow.
            SceneBuilder.Set(Step<TriggerArrowCheckpointGameAction>(scene, steps, "ArrowToLevelEnd"), "arrowCheckpointToTrigger", scene.Find<CheckPoint>().GetComponent<ArrowCheckpoint>());
            SetSpawnPositionGameAction spawn = Step<SetSpawnPositionGameAction>(scene, steps, "SpawnByTheWall");
            SceneBuilder.Set(spawn, "gameState", GameState.STATE.Level_001);
            // Index 1 is the wall spawn appended above. silentSave is turned on for this spawn
            // change.
            SceneBuilder.Set(spawn, "positionindex", 1);
            SceneBuilder.Set(spawn, "silentSave", true);
            SceneBuilder.Set(Step<ChangeCameraSettingGameAction>(scene, steps, "BirdViewBack"), "resetCameraSpeeds", true);
        }

        /// <summary>
        /// Adds a 0.5 s camera fade step from one alpha to another. Alpha 0 to 1 fades out, and 1
        /// to 0 fades back in.
        /// </summary>
        private static void PassageFade(SceneBuilder scene, GameObject steps, string name, float from, float to)
        {
            FadeCameraGameAction fade = Step<FadeCameraGameAction>(scene, steps, name);
            SceneBuilder.Set(fade, "initialAlpha", from);
            SceneBuilder.Set(fade, "finalAlpha", to);
            SceneBuilder.Set(fade, "effectDuration", 0.5f);
        }

        /// <summary>The nightmare's rock puzzle: four plates raise or lower the Y rocks and push or pull the Z rocks.</summary>
        private static void RockPuzzle(SceneBuilder scene)
        {
            GameObject puzzle = scene.Object("RockPuzzle", null, typeof(PuzzleNightmareController));
            puzzle.transform.position = ROCK_PUZZLE_POSITION;
            for (int i = 0; i < 4; i++)
            {
                // The first two indices drive the Y rocks and the last two the Z rocks. For i = 0
                // to 3 the names come out as RockY0/PlateYForward, RockY1/PlateYBack,
                // RockZ0/PlateZForward and RockZ1/PlateZBack.
                PuzzleNightmareController.MovementAxis axis = i < 2 ? PuzzleNightmareController.MovementAxis.Y : PuzzleNightmareController.MovementAxis.Z;
                GameObject rock = scene.Object("Rock" + axis + i % 2, puzzle.transform, typeof(BoxCollider), typeof(RocksNightmareComponent));
                rock.tag = Tags.HardObject.ToString();
                // Rocks and plates share the x positions -3, -1, 1 and 3, so each plate sits 6 m
                // in front of its rock, at z 2 against the rock's z -4.
                rock.transform.localPosition = new Vector3(2f * i - 3f, 1f, -4f);
                rock.GetComponent<RocksNightmareComponent>().move = axis;
                rock.GetComponent<RocksNightmareComponent>().moveSpeed = 3f;

                GameObject plate = scene.Object("Plate" + axis + (i % 2 == 0 ? "Forward" : "Back"), puzzle.transform, typeof(BoxCollider), typeof(PuzzlePressurePlateComponent));
                // The plates are built directly rather than through Volume, so they are moved to
                // Ignore Raycast and made triggers here by hand. Each is a 1 m square, 0.5 m tall.
                plate.layer = LayerMask.NameToLayer("Ignore Raycast");
                plate.transform.localPosition = new Vector3(2f * i - 3f, 0f, 2f);
                plate.GetComponent<BoxCollider>().isTrigger = true;
                plate.GetComponent<BoxCollider>().size = new Vector3(1f, 0.5f, 1f);
                PuzzlePressurePlateComponent component = plate.GetComponent<PuzzlePressurePlateComponent>();
                SceneBuilder.Set(component, "movementAxis", axis);
                // Even indices play forward and odd ones back, which gives one forward plate and
                // one back plate per axis.
                SceneBuilder.Set(component, "playForward", i % 2 == 0);
                SceneBuilder.Set(component, "layerMask", (LayerMask)LayerMask.GetMask("Player"));
            }
        }
    }
}
