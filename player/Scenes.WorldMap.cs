// The world map part of the scenes: the map points under WorldMapManager, and the world map windows of a level's UI root.
using System.Collections.Generic;
using Ui;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // The saves' map points in map order; the storyline runs Level_A_AkoCastle -> Level_001 -> ... -> Level_006.
        private static readonly GameState.STATE[] MAP_POINTS =
        {
            GameState.STATE.Level_A_AkoCastle, GameState.STATE.Level_001, GameState.STATE.Level_002, GameState.STATE.Level_003,
            GameState.STATE.Level_004, GameState.STATE.Level_005, GameState.STATE.Level_006, GameState.STATE.Level_B_Kaihin,
            GameState.STATE.Level_X1_Nightmare, GameState.STATE.Level_X2_Nightmare
        };

        // The dialogue of the world map's own point, told when the map opens there.
        private static readonly WorldMapManager.DialogLineStruct[] MAP_DIALOGUE =
        {
            new WorldMapManager.DialogLineStruct { ownerName = "Sensei", ownerSpriteName = "Sensei", text = "Choose your path." },
            new WorldMapManager.DialogLineStruct { ownerName = "Hero", ownerSpriteName = "Hero", text = "Hai.", side = 1 }
        };

        /// <summary>
        /// Creates one MapPointDomain child under worldMapManager for each entry of MAP_POINTS, in
        /// array order, then links the storyline points one to the next, from the first point up to
        /// Level_006.
        /// </summary>
        static partial void MapPoints(SceneBuilder scene, Transform worldMapManager)
        {
            List<MapPointDomain> points = new List<MapPointDomain>();
            foreach (GameState.STATE state in MAP_POINTS)
            {
                // Each point object is named after its state, for example Level_003.
                MapPointDomain point = scene.Object(state.ToString(), worldMapManager, typeof(MapPointDomain)).GetComponent<MapPointDomain>();
                SceneBuilder.Set(point, "gameState", state);
                // Only the two nightmare points need keys to unlock; every other point gets false.
                SceneBuilder.Set(point, "needKeysToUnlock", state == GameState.STATE.Level_X1_Nightmare || state == GameState.STATE.Level_X2_Nightmare);
                SceneBuilder.Set(point, "title", state.ToString());
                if (state == GameState.STATE.Level_A_AkoCastle)
                {
                    // Only the Level_A_AkoCastle point carries MAP_DIALOGUE.
                    SceneBuilder.Set(point, "dialogue", MAP_DIALOGUE);
                }
                // points keeps the same indices as MAP_POINTS, and the linking loop below relies
                // on that.
                points.Add(point);
            }
            // The loop stops at Level_006's index, so points 0 to 5 each link to the next one:
            // Level_A_AkoCastle to Level_001, and so on up to Level_005 to Level_006. Level_006,
            // Level_B_Kaihin and the nightmare points get no outgoing link.
            for (int i = 0; MAP_POINTS[i] != GameState.STATE.Level_006; i++)
            {
                SceneBuilder.Set(points[i], "storylineLink", points[i + 1]);
                // The next point is both the storyline link and the point made available.
                SceneBuilder.Set(points[i], "makeAvailableMapPoint", points[i + 1]);
            }
        }

        /// <summary>
        /// Builds the world map window, whose map area holds one UIWorldMapPoint per map point,
        /// along with its dialogue component. It also builds the level detail, blocked, unlock and
        /// key windows and wires their buttons to their handlers. The HUD's world map button is
        /// wired only when the UI root has a HUD.
        /// </summary>
        static partial void WorldMapWindows(SceneBuilder scene, UIManager ui)
        {
            UIWorldMapWindow map = scene.Window<UIWorldMapWindow>(ui, UIEnumIdentifier.UIWorldMapWindow);
            SceneBuilder.Set(map, "mapTextureFilename", "WorldMap");
            // The map area is one object that carries both the UIWidget that sizes it and the
            // UITransformableContainer.
            UITransformableContainer container = scene.Object("Map", map.transform, typeof(UIWidget), typeof(UITransformableContainer)).GetComponent<UITransformableContainer>();
            UIWidget mapArea = container.GetComponent<UIWidget>();
            mapArea.width = 2048;
            mapArea.height = 1024;
            // Destroys the camera object that the container's uiCamera field held and points the
            // field at the UI root's camera, which the other windows share.
            Object.DestroyImmediate(((Camera)SceneBuilder.Get(container, "uiCamera")).gameObject);
            SceneBuilder.Set(container, "uiCamera", ui.UiCamera);
            SceneBuilder.Set(map, "worldMapTransformableContainer", container);
            for (int i = 0; i < MAP_POINTS.Length; i++)
            {
                GameObject point = scene.Object(MAP_POINTS[i].ToString(), container.transform, typeof(UIWorldMapPoint), typeof(BoxCollider));
                // The points sit in one row, 100 units apart and centred on the map: index 0 is at
                // x = -450, index 4 (Level_004) at -50, and index 9 at 450.
                point.transform.localPosition = new Vector3(-450f + 100f * i, 0f, 0f);
                // Each point's gameState matches the MapPointDomain that has the same state.
                SceneBuilder.Set(point.GetComponent<UIWorldMapPoint>(), "gameState", MAP_POINTS[i]);
            }
            UIWorldMapDialogueComponent dialogue = scene.Object("Dialogue", map.transform, typeof(UIWorldMapDialogueComponent)).GetComponent<UIWorldMapDialogueComponent>();
            SceneBuilder.Set(map, "worldmapDialogueComponent", dialogue);
            // Tapping the dialogue object calls OnTap on its own component.
            SceneBuilder.Button(dialogue.gameObject, dialogue, "OnTap");
            // The dialogue stays hidden until something activates it.
            dialogue.gameObject.SetActive(false);

            UIWorldMapLevelDetailWindow detail = scene.Window<UIWorldMapLevelDetailWindow>(ui, UIEnumIdentifier.UIWorldMapLevelDetailWindow);
            SceneBuilder.Button(detail, "buttonFastTravel", "ButtonFastTravelOnClick");
            SceneBuilder.Button(detail, "buttonCancel", "ButtonCancelOnClick");
            UIWorldMapLevelBlockedWindow blocked = scene.Window<UIWorldMapLevelBlockedWindow>(ui, UIEnumIdentifier.UIWorldMapLevelBlockedWindow);
            // The blocked, unlock and key windows each get a new button object created inside
            // them. The detail window's buttons, by contrast, are wired through its existing
            // fields.
            SceneBuilder.Button(scene.Object("ButtonClose", blocked.transform), blocked, "OnCloseButtonClick");
            UIWorldMapUnlockLevel unlock = scene.Window<UIWorldMapUnlockLevel>(ui, UIEnumIdentifier.UIWorldMapUnlockLevelWindow);
            SceneBuilder.Button(scene.Object("ButtonUnlock", unlock.transform), unlock, "OnUnlockButtonClick");
            SceneBuilder.Button(scene.Object("ButtonCancel", unlock.transform), unlock, "OnCancelButtonClick");
            UIWorldMapEnoughKeyWindow keys = scene.Window<UIWorldMapEnoughKeyWindow>(ui, UIEnumIdentifier.UIWorldMapEnoughKeyWindow);
            SceneBuilder.Button(scene.Object("ButtonCancel", keys.transform), keys, "OnCancelButtonClick");

            // The level HUD's world map button opens the map over the level.
            UIHudWindow hud = ui.GetComponentInChildren<UIHudWindow>(true);
            // Passing true to GetComponentInChildren also finds an inactive HUD; a UI root without
            // a HUD skips this wiring.
            if (hud != null)
            {
                SceneBuilder.Button(hud, "worldMapButton", "OnWorldMapButtonClick");
            }
        }
    }
}
