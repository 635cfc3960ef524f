// The start: stands in for the Unity player. Registers the scenes, loads the first one and runs the typed commands.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Start();
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            Commands commands = new Commands(Console.Out);
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (!commands.Run(line))
                {
                    break;
                }
            }
            // The end of the input closes the player as the quit command does.
            Application.Quit();
            return 0;
        }

        /// <summary>Loads the first scene as the Unity player does on launch.</summary>
        public static void Start()
        {
            EngineLoop.Reset();
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.FIRST_SCENE);
            EngineLoop.RunFrames(1);
            // The player starts with focus, which Unity tells the active scripts.
            EngineLoop.SendToAll("OnApplicationFocus", true);
        }
    }
}
