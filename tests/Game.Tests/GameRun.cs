using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using System.IO;
using System.Text;
using Facebook.Unity;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game as the player does, in a fresh data folder, and drives it with the player's commands.</summary>
    public class GameRun : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly StringWriter Log = new StringWriter();
        public readonly Commands Commands;
        public readonly string DataPath;
        private readonly TextWriter console = Console.Out;

        /// <summary>beforeFirstFrame runs once the first scene's objects are built, before their Start: an inspector value of the build.</summary>
        public GameRun(Action beforeFirstFrame = null)
        {
            // Each run gets its own folder under the temp path, named by a 32-digit GUID, so no
            // save or profile leaks between tests.
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            // Restart leaves this variable as it is, so every launch of this run uses the same
            // folder.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            // Game console output goes to Log until Dispose restores the previous writer.
            Console.SetOut(Log);
            Commands = new Commands(Output);
            Start(beforeFirstFrame);
        }

        /// <summary>Quits and launches the player again over the same data folder.</summary>
        public void Restart()
        {
            Start(null);
        }

        /// <summary>A god new game, then fast travel from its world map to level.</summary>
        public static GameRun Travel(string level)
        {
            GameRun game = new GameRun();
            game.Run("wait 5", "click UIMainMenuWindow/ButtonGodNewGame", "wait 4", "click UIWorldMapWindow/Map/" + level,
                "click UIWorldMapLevelDetailWindow/buttonFastTravel", "wait 4");
            Assert.Equal(level, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            return game;
        }

        /// <summary>The god save (or the one given) written, then Continue from the menu into Akō Castle.</summary>
        public static GameRun Continue(string save = null)
        {
            GameRun game = new GameRun();
            game.WriteSave(save ?? GodSave);
            game.Run("wait 5", "click UIMainMenuWindow/goButtonContinue", "wait 3");
            Assert.Equal("Level_A_AkoCastle", SceneManager.GetActiveScene().name);
            return game;
        }

        /// <summary>The god save: every point open, 99 keys; katana, bow, coif, kusari, pack on; arrows, charms, potions, lockpicks packed.</summary>
        public static string GodSave
        {
            get { return Resources.Load<TextAsset>("xml/GodStateData").text; }
        }

        public void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Run(line);
            }
        }

        /// <summary>Runs frames until the condition holds, for at most the given simulated seconds; whether it holds.</summary>
        public bool Until(Func<bool> condition, float seconds)
        {
            // The loop runs 60 frames per simulated second, so 2 seconds is at most 120 frames. It
            // stops as soon as the condition holds.
            for (int frame = 0; frame < seconds * 60f && !condition(); frame++)
            {
                Run("frames 1");
            }
            // The condition is checked once more, so a condition met on the last frame still
            // counts.
            return condition();
        }

        /// <summary>The parameters of each DeltaDNA event of that name recorded so far, in order.</summary>
        public static List<Dictionary<string, object>> Params(string eventName)
        {
            return DDNA.Instance.Events.Where(e => (string)e["eventName"] == eventName).Select(e => (Dictionary<string, object>)e["eventParams"]).ToList();
        }

        public static T Find<T>(string name) where T : Component
        {
            GameObject gameObject = GameObject.Find(name);
            return gameObject == null ? null : gameObject.GetComponent<T>();
        }

        /// <summary>Asserts that a UI object stands at a world position's point on the screen: the UI's origin is the screen's centre,
        /// a UI unit a pixel.</summary>
        public static void AssertOnScreenAt(string uiObject, Vector3 world)
        {
            // The UI origin is the screen centre, so 640 and 360 are subtracted: screen point
            // (700, 400) becomes UI point (60, 40).
            Vector3 point = Camera.main.WorldToScreenPoint(world) - new Vector3(640f, 360f, 0f);
            // Only x and y are compared, and they may differ by at most one UI unit.
            Assert.InRange(((Vector2)(Find<Transform>(uiObject).localPosition - point)).magnitude, 0f, 1f);
        }

        public static bool Active(string name)
        {
            return GameObject.Find(name) != null;
        }

        public string SavePath
        {
            get { return Path.Combine(DataPath, "StateData.xml"); }
        }

        /// <summary>The save file decoded: 8 filler characters, then base64 of the XML.</summary>
        public string SaveXml()
        {
            // The first 8 characters are skipped before base64 decoding. A file shorter than that
            // throws.
            return Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(SavePath).Substring(8)));
        }

        /// <summary>Writes a save as the game does, for the next state load.</summary>
        public void WriteSave(string xml)
        {
            // The game's own encoder writes the file, so SaveXml and the next state load both read
            // it.
            File.WriteAllText(SavePath, EncryptionService.Base64Encrypt(xml));
        }

        private static void Start(Action beforeFirstFrame)
        {
            // A launch starts with the game's statics as a new process has them: the static trade event holds no listener of a former run.
            TradeService.OnTransactionHappened = null;
            // Without a hook the player starts exactly as usual. With one, the steps run by hand
            // so the hook fits between scene load and the first frame.
            if (beforeFirstFrame == null)
            {
                Program.Start();
                return;
            }
            EngineLoop.Reset();
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.FIRST_SCENE);
            // The hook runs after the scene's objects exist but before the frame that calls their
            // Start.
            beforeFirstFrame();
            EngineLoop.RunFrames(1);
        }

        public void Dispose()
        {
            // Logging out keeps FB.IsLoggedIn from carrying into the next test. Tests share these
            // statics and run one at a time.
            FB.LogOut();
            EngineLoop.Reset();
            Console.SetOut(console);
            // The folder is deleted recursively, including saves and the profile file.
            Directory.Delete(DataPath, true);
        }
    }
}
