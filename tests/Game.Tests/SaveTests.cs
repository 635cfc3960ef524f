using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>StateData.xml in the data folder, written in base64 and read back at each scene's start.</summary>
    public class SaveTests
    {
        /// <summary>
        /// Prefix of the main-menu hierarchy path; joined with an object name for GameRun.Active
        /// checks and click commands.
        /// </summary>
        private const string MENU = "UIMainMenuWindow/";

        /// <summary>
        /// Loads an expected save from a TextAsset under Resources/xml; tests compare it with
        /// game.SaveXml() as whole strings, so any difference in formatting fails.
        /// </summary>
        private static string Xml(string name)
        {
            return Resources.Load<TextAsset>("xml/" + name).text;
        }

        [Fact]
        public void TheFirstMenuWritesTheDefaultSaveInBase64()
        {
            using (GameRun game = new GameRun())
            {
                // A fresh run starts without a save file, so the default save checked next must
                // come from the game itself.
                Assert.False(File.Exists(game.SavePath));
                game.Run("wait 5");
                Assert.Equal(Xml("DefaultStateData"), game.SaveXml());
                Assert.False(GameRun.Active(MENU + "goButtonContinue"));
            }
        }

        [Fact]
        public void GodNewGameWritesTheGodSaveWhichTheNextStartContinues()
        {
            using (GameRun game = new GameRun())
            {
                game.Run("wait 5", "click " + MENU + "ButtonGodNewGame");
                Assert.Equal(Xml("GodStateData"), game.SaveXml());
                // The god flag is expected to be cleared once the god save has been written.
                Assert.False(PersistenceManager.Instance.UseGodStateData);
                Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
                Assert.Equal(GameState.STATE.Level_A_AkoCastle, GameState.state);

                // After Restart the menu should find the god save, so Continue shows and New Game
                // hides.
                game.Restart();
                game.Run("wait 5");
                Assert.True(GameRun.Active(MENU + "goButtonContinue"));
                Assert.False(GameRun.Active(MENU + "newGameButton"));
            }
        }

        [Fact]
        public void ASaveWrittenInACommaDecimalCultureIsReadBackTheSame()
        {
            // Durability goes from 1 to 0.5, so a fractional value must survive being written
            // under a culture that formats decimals with a comma.
            using (GameRun game = GameRun.Continue(GameRun.GodSave.Replace("<PercentOfDurability>1<", "<PercentOfDurability>0.5<")))
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                // Under de-DE 0.5 formats as "0,5"; only the save clicks run in it, and finally
                // restores the culture even if a click throws.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    game.Run("click UIHudWindow/buttonHackCollider", "click UIDebugWindow/OnSaveClick");
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                string save = game.SaveXml();
                // The written text must still use a dot and an invariant date, whatever culture
                // was current.
                Assert.Contains("<currentMasterVolume>0.5</currentMasterVolume>", save);
                Assert.Contains("<PercentOfDurability>0.5</PercentOfDurability>", save);
                Assert.Contains("<DailyRewardPreviousDateTime>" + DateTime.MinValue.ToString(CultureInfo.InvariantCulture) + "<", save);

                game.Restart();
                game.Run("wait 5", "click " + MENU + "goButtonContinue", "wait 3");
                Assert.Equal(0.5f, AudioListener.volume);
                // The saved fraction 0.5 comes back as a CurrentDurability of 50.
                Assert.Equal(50f, PlayerComponent.Instance.PrimaryWeapon.GetComponent<AttritionData>().CurrentDurability);
            }
        }

        [Fact]
        public void AnOlderSaveIsReplacedByTheDefault()
        {
            using (GameRun game = new GameRun())
            {
                // The version drops from 1 to 0 to stand for an older save, written as plain XML.
                File.WriteAllText(game.SavePath, Xml("GodStateData").Replace("<persistenceStateDataVersion>1<", "<persistenceStateDataVersion>0<"));
                game.Run("wait 5");
                // Such a save is expected to be replaced by the default, leaving Continue hidden.
                Assert.Equal(Xml("DefaultStateData"), game.SaveXml());
                Assert.False(GameRun.Active(MENU + "goButtonContinue"));
            }
        }
    }
}
