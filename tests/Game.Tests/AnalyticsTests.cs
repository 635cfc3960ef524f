using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 17: the events the game records with the DeltaDNA stand-in.</summary>
    public class AnalyticsTests
    {
        private static List<string> Events()
        {
            return DDNA.Instance.Events.Select(e => (string)e["eventName"]).ToList();
        }

        private static List<string> CodeFlow()
        {
            return DDNA.Instance.Events.Where(e => (string)e["eventName"] == "trackInitialCodeFlow")
                .Select(e => ((Dictionary<string, object>)e["eventParams"])["trackInitialCodeFlowId"].ToString()).ToList();
        }

        [Fact]
        public void TheStartRecordsItsCodeFlowThenTheDefaultEventsOnce()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5");
                List<string> flow = CodeFlow();
                int splash = flow.IndexOf("500");
                Assert.Equal(new[] { "500", "2", "1000", "4" }, flow.Skip(splash).Take(4));
                Assert.Equal(new[] { "7", "8", "9" }, flow.Skip(flow.Count - 3));
                Assert.Contains("1005", flow);
                Assert.DoesNotContain("gameStarted", Events());

                game.Run("click facebookSignInWindow/ButtonNo");
                Assert.Equal(new[] { "newPlayer", "gameStarted", "clientDevice" }, Events().Skip(Events().Count - 3));

                game.Restart();
                game.Run("wait 5");
                Assert.Contains("gameStarted", Events());
                Assert.DoesNotContain("newPlayer", Events());
            }
        }
    }
}
