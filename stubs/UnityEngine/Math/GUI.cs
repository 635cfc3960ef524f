// Stand-in for Unity (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUIContent, GUIStyle, GUISkin), GUIText and Gizmos; nothing is drawn,
// but each OnGUI's labels and buttons are kept by text, and a button is pressed by its text.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");

        public string text;
        public Texture image;

        public GUIContent() : this("") { }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();

        // Stand-in only: what each behaviour's OnGUI drew in the last frame (label "…", button "…"), and the text of the
        // button that the next frame's OnGUI finds clicked.
        public static readonly Dictionary<MonoBehaviour, List<string>> Drawn = new Dictionary<MonoBehaviour, List<string>>();
        public static string Pressed;
        private static List<string> drawing;

        public static void Box(Rect position, GUIContent content) { }
        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { Draw("label", text); }
        public static bool Button(Rect position, string text) { return Press(text); }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text) { return text; }

        // Runs every active behaviour's OnGUI after LateUpdate, keeping what each draws: a pass for a click's event, if any,
        // then the frame's repaint.
        internal static void Frame(MonoBehaviour[] scripts)
        {
            if (Pressed != null)
            {
                Pass(scripts);
                Pressed = null;
            }
            Pass(scripts);
        }

        private static void Pass(MonoBehaviour[] scripts)
        {
            Drawn.Clear();
            foreach (MonoBehaviour m in scripts)
            {
                if (m.started && !m.isDestroyed && m.isActiveAndEnabled && Messages.Has(m, "OnGUI"))
                {
                    drawing = Drawn[m] = new List<string>();
                    Messages.Send(m, "OnGUI");
                }
            }
            drawing = null;
        }

        internal static void Draw(string kind, string text)
        {
            if (drawing != null)
            {
                drawing.Add(kind + " \"" + text + "\"");
            }
        }

        internal static bool Press(string text)
        {
            Draw("button", text);
            return drawing != null && text == Pressed;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw("label", text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Press(text); }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public Material material = new Material((Shader)null);
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
