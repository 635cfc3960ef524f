/*
 * Checks the analytics events the game records by reading them back from DDNA.Instance.Events and
 * GameRun.Params. One test covers a first start, the answer to the sign-in prompt and a second
 * start. The other covers a continued save through a shop purchase, the level loads and the quit.
 */
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The events the game records with the DeltaDNA stand-in.</summary>
    public class AnalyticsTests
    {
        private static List<string> Events()
        {
            // Each recorded event is read by its eventName key and cast to string, so the lists
            // compared below keep the order of recording.
            return DDNA.Instance.Events.Select(e => (string)e["eventName"]).ToList();
        }

        private static List<string> CodeFlow()
        {
            return GameRun.Params("trackInitialCodeFlow").Select(e => e["trackInitialCodeFlowId"].ToString()).ToList();
        }

        [Fact]
        public void TheStartRecordsItsCodeFlowThenTheDefaultEventsOnce()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5");
                // AnalyticsManager wakes and starts once, in the splash, and records the menu's load when it comes.
                Assert.Equal(new[] { "1000", "1001", "1", "2", "3", "4", "2", "1005", "7", "8", "9" }, CodeFlow());
                Assert.Equal(true, GameRun.Params("applicationFocus").Single()["focusOn"]);
                Assert.DoesNotContain("gameStarted", Events());

                game.Run("click facebookSignInWindow/ButtonNo");
                // Skip(Count - 3) keeps only the last three names, so these must be the latest
                // events, in this order.
                Assert.Equal(new[] { "newPlayer", "gameStarted", "clientDevice" }, Events().Skip(Events().Count - 3));

                game.Restart();
                game.Run("wait 5");
                Assert.Contains("gameStarted", Events());
                // The first start recorded newPlayer, so this passes only if the events read after
                // Restart belong to the new start.
                Assert.DoesNotContain("newPlayer", Events());
            }
        }

        [Fact]
        public void AContinuedGameRecordsItsSaveEachSceneOnceOnePurchaseOnceAndTheQuit()
        {
            using (GameRun game = new GameRun())
            {
                // Replace leaves the text unchanged when a tag is absent, so the template save
                // must hold these exact tags for the checks on 2 and 4000 below to pass.
                game.WriteSave(Resources.Load<TextAsset>("xml/GodStateData").text.Replace("<level>1</level>", "<level>2</level>").Replace("<mon>999999</mon>", "<mon>4000</mon>"));
                game.Run("wait 5", "click UIMainMenuWindow/goButtonContinue");
                Dictionary<string, object> continued = GameRun.Params("continue").Single();
                Assert.Equal(2, continued["userLevel"]);
                Assert.Equal(4000, continued["money"]);

                game.Run("wait 3", "tapon Shopkeeper_Smith", "wait 3", "click UIShopWindow/showcaseContainer/Showcase0",
                    "click UIShopWindow/catalogContainer/actionButton", "frames 2");
                // 4000 − 3500: the katana costs 500 mon.
                Assert.Equal(3500, PlayerComponent.Instance.GetMon());
                Assert.Equal("W_Katana", GameRun.Params("bushidoTransaction").Single()["purchasedItemId"]);
                Assert.Equal(new[] { "SplashScreen", "Menu", "LoadingScreen", "Level_A_AkoCastle" }, GameRun.Params("sceneLoaded").Select(e => e["currentLevel"]));
                Assert.Equal("Level_001", GameRun.Params("sceneLoaded").Last()["nextLevel"].ToString());

                game.Run("quit");
                Assert.True(EngineLoop.QuitRequested);
                Assert.Single(GameRun.Params("gameEnded"));
            }
        }
    }
}
