/*
 * Tests of the world map window shown in Level_A_AkoCastle. The god new game opens all 10 points
 * with 99 keys. A default save edited by SaveWithAStar and written over the god save shows how
 * stars, keys and locks follow the save. The last test checks that the HUD button opens the map
 * and that the current point's dialogue plays once per session. Map points are reached by
 * appending their names to the MAP prefix.
 */
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world map over Level_A_AkoCastle: its points by the save, level detail, fast travel, keys.</summary>
    public class WorldMapTests
    {
        private const string MAP = "UIWorldMapWindow/Map/";

        private static string Label(string name)
        {
            return GameRun.Find<UILabel>(name).text;
        }

        /// <summary>The default save with the second star of Level_001, from an earlier completion.</summary>
        private static string SaveWithAStar()
        {
            // The untouched default save from Resources is the base for the edit.
            string save = Resources.Load<TextAsset>("xml/DefaultStateData").text;
            // The search for the star flag starts at Level_001's gameState tag, so the first False
            // flag after it is Level_001's. If either tag is absent, IndexOf returns -1 and the
            // next call throws ArgumentOutOfRangeException.
            int star = save.IndexOf("<secondStarReached>False", save.IndexOf("<gameState>Level_001</gameState>"));
            // Removing the five-letter "False" form and inserting the "True" form at the same
            // index swaps the flag; the difference in length does not matter.
            return save.Remove(star, "<secondStarReached>False".Length).Insert(star, "<secondStarReached>True");
        }

        [Fact]
        public void GodNewGameOpensTheMapWithEveryPointOpenAndFastTravelLoadsTheLevel()
        {
            using (GameRun game = new GameRun())
            {
                // The god new game leads into the castle, where the map window is fully visible.
                game.Run("wait 5", "click UIMainMenuWindow/ButtonGodNewGame", "wait 4");
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                Assert.Equal(1f, GameRun.Find<UIWorldMapWindow>("UIWorldMapWindow").Panel.alpha);
                UIWorldMapPoint[] points = Object.FindObjectsOfType<UIWorldMapPoint>();
                // The map scene holds exactly 10 points, and every one of them shows its open
                // sprite.
                Assert.Equal(10, points.Length);
                Assert.All(points, point => Assert.True(GameRun.Active(MAP + point.name + "/goSpriteOpen")));
                Assert.True(GameRun.Active(MAP + "Level_A_AkoCastle/goSpriteCurrentArrows"));
                Assert.True(GameRun.Active(MAP + "Level_001/goSpriteGlowNext"));
                // The god start gives 99 keys.
                Assert.Equal("99", Label("UIWorldMapWindow/keysLabel"));

                // Clicking a point opens the detail window titled with that level's name.
                game.Run("click " + MAP + "Level_002");
                Assert.Equal("Level_002", Label("UIWorldMapLevelDetailWindow/labelTitle"));
                game.Run("click UIWorldMapLevelDetailWindow/buttonFastTravel");
                // Fast travel changes the state and writes currentMapPoint to the save at once,
                // before the wait that loads the level.
                Assert.Equal(GameState.STATE.Level_002, GameState.state);
                Assert.Contains("<currentMapPoint>Level_002</currentMapPoint>", game.SaveXml());
                game.Run("wait 4");
                Assert.Equal("Level_002", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Level_002, WorldMapManager.Instance.GetCurrent());
            }
        }

        [Fact]
        public void StarsReachingTheGoalEarnAKeyThatUnlocksANightmareOnce()
        {
            using (GameRun game = new GameRun())
            {
                // The save is written after the god new game click but before the wait that loads
                // the map's level.
                game.Run("wait 5", "click UIMainMenuWindow/ButtonGodNewGame");
                // The god save is written; the map's level reads this one at its start.
                game.WriteSave(SaveWithAStar());
                game.Run("wait 4");
                // Only Level_001's second star is set, so only that star sprite shows.
                Assert.True(GameRun.Active(MAP + "Level_001/spriteSecondStarReached"));
                Assert.False(GameRun.Active(MAP + "Level_001/spriteFristStarReached"));
                // One star counts toward a goal of 3, with no keys, Level_002 closed and the
                // nightmare locked.
                Assert.Equal("1/3", Label("UIWorldMapWindow/starsLabel"));
                Assert.Equal("0", Label("UIWorldMapWindow/keysLabel"));
                Assert.True(GameRun.Active(MAP + "Level_002/goSpriteClosed"));
                Assert.True(GameRun.Active(MAP + "Level_X1_Nightmare/goSpriteLockedSymbol"));

                // A closed point opens the blocked window instead of the detail window.
                game.Run("click " + MAP + "Level_002");
                Assert.True(GameRun.Active("UIWorldMapLevelBlockedWindow"));
                Assert.False(GameRun.Active("UIWorldMapLevelDetailWindow"));
                // With 0 keys, the unlock button leads to the not-enough-keys window.
                game.Run("click UIWorldMapLevelBlockedWindow/ButtonClose", "click " + MAP + "Level_X1_Nightmare",
                    "click UIWorldMapUnlockLevel/ButtonUnlock");
                Assert.True(GameRun.Active("UIWorldMapEnoughKeyWindow"));

                // Completing Level_001 with its secret gives the first and third stars: three reach the goal.
                game.Run("click UIWorldMapEnoughKeyWindow/ButtonCancel", "click " + MAP + "Level_001", "click UIWorldMapLevelDetailWindow/buttonFastTravel",
                    "wait 4", "tapon CheckPoint_1", "wait 3", "tapon SecretSpot", "wait 2", "tapon LevelEnd", "wait 5",
                    "click UIVictoryWindow/buttonContinue", "click UINotifyWindow/rateContainer/ButtonNo", "wait 5");
                // The first and third stars plus the edited second make 3 of the goal of 3, which
                // earns 1 key and raises the goal to 6, so the label reads "3/6".
                Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
                Assert.Equal("3/6", Label("UIWorldMapWindow/starsLabel"));
                Assert.Equal("1", Label("UIWorldMapWindow/keysLabel"));

                // The unlock spends the single key, so the label and the saved Keys fall from 1 to
                // 0 and the saved goal stays at 6.
                game.Run("click " + MAP + "Level_X1_Nightmare", "click UIWorldMapUnlockLevel/ButtonUnlock");
                Assert.True(GameRun.Active(MAP + "Level_X1_Nightmare/goSpriteOpen"));
                Assert.Equal("0", Label("UIWorldMapWindow/keysLabel"));
                Assert.Contains("<currentStarsGoal>6</currentStarsGoal>", game.SaveXml());
                Assert.Contains("<Keys>0</Keys>", game.SaveXml());

                // A second nightmare with 0 keys is refused and stays locked.
                game.Run("click " + MAP + "Level_X2_Nightmare", "click UIWorldMapUnlockLevel/ButtonUnlock");
                Assert.True(GameRun.Active("UIWorldMapEnoughKeyWindow"));
                Assert.True(GameRun.Active(MAP + "Level_X2_Nightmare/goSpriteLockedSymbol"));
                // The unlocked nightmare now opens its detail window instead of asking for a key
                // again.
                game.Run("click UIWorldMapEnoughKeyWindow/ButtonCancel", "click " + MAP + "Level_X1_Nightmare");
                Assert.False(GameRun.Active("UIWorldMapEnoughKeyWindow"));
                Assert.Equal("Level_X1_Nightmare", Label("UIWorldMapLevelDetailWindow/labelTitle"));
            }
        }

        [Fact]
        public void TheHudButtonOpensTheMapWhoseCurrentPointTellsItsDialogueOnce()
        {
            using (GameRun game = new GameRun())
            {
                // Marking the default save as not default is what the Continue click then loads.
                game.WriteSave(Resources.Load<TextAsset>("xml/DefaultStateData").text.Replace("<isDefaultStateData>True", "<isDefaultStateData>False"));
                game.Run("wait 5", "click UIMainMenuWindow/goButtonContinue", "wait 4");
                // Loading the level does not open the map by itself.
                Assert.False(GameRun.Active("UIWorldMapWindow"));
                // One frame after the HUD click the map is open, with Level_002 still closed.
                game.Run("click UIHudWindow/worldMapButton", "frames 1");
                Assert.True(GameRun.Active("UIWorldMapWindow"));
                Assert.True(GameRun.Active(MAP + "Level_002/goSpriteClosed"));
                Assert.Equal("Choose your path.", Label("UIWorldMapWindow/Dialogue/textLabel"));
                // Each click on the dialogue advances it: the first click shows the speaker name,
                // and the second closes it.
                game.Run("click UIWorldMapWindow/Dialogue");
                Assert.Equal("Hero", Label("UIWorldMapWindow/Dialogue/nameLabel"));
                game.Run("click UIWorldMapWindow/Dialogue");
                Assert.False(GameRun.Active("UIWorldMapWindow/Dialogue"));

                // Once told, it is not told again in the session: the castle reloaded, its HUD button opens the map without it.
                game.Run("click " + MAP + "Level_A_AkoCastle", "click UIWorldMapLevelDetailWindow/buttonFastTravel", "wait 4",
                    "click UIHudWindow/worldMapButton", "frames 1");
                Assert.True(GameRun.Active("UIWorldMapWindow"));
                Assert.False(GameRun.Active("UIWorldMapWindow/Dialogue"));
            }
        }
    }
}
