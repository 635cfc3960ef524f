using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game as the player does, in a fresh data folder, and drives it with the player's commands.</summary>
    public class GameRun : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly Commands Commands;
        public readonly string DataPath;

        public GameRun()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Commands = new Commands(Output);
            Program.Start();
        }

        public void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Run(line);
            }
        }

        public static T Find<T>(string name) where T : Component
        {
            GameObject gameObject = GameObject.Find(name);
            return gameObject == null ? null : gameObject.GetComponent<T>();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Directory.Delete(DataPath, true);
        }
    }
}
