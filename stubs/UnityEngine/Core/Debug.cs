// Stand-in for Unity (UnityEngine): Debug, writing one line per message to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always false; Unity gives true in the Editor and in development builds.
            get { return false; }
        }

        private static void Write(string mark, object message)
        {
            // Each message stays on one output line, with line breaks turned into " | "; Unity
            // keeps them.
            string text = (mark + (message == null ? "Null" : message.ToString())).Replace("\r", "").Replace("\n", " | ");
            Console.Out.WriteLine(text);
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void Log(object message, Object context)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            string[] frames = (exception.StackTrace ?? "").Split('\n');
            string stack = string.Join(" |", Array.FindAll(frames, f => !f.Contains(" System.Reflection.") && !f.Contains("InvokeStub_") && !f.Contains(" UnityEngine.Messages.")));
            Write("Exception: ", exception.GetType().FullName + ": " + exception.Message + (stack.Length > 0 ? " |" + stack : ""));
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }
    }
}
