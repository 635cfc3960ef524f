// The player's typed commands: frames, wait, click, tap, doubletap, swipe, hold, tapon, drag, key, dump, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Turns typed command lines into simulated input, one engine frame at a time through
    /// EngineLoop, and writes results and errors to the given writer; the input methods can also be
    /// called directly.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Converts seconds to frames for wait, hold and key, and sets each touch's deltaTime; for
        /// example, 0.5 s becomes 30 frames.
        /// </summary>
        private const int FRAMES_PER_SECOND = 60;
        /// <summary>
        /// A swipe takes Began, 8 Moved steps, Ended and a release: 11 frames in all.
        /// </summary>
        private const int SWIPE_FRAMES = 8;

        private readonly TextWriter output;

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Runs one command line; false when the player should stop.</summary>
        public bool Run(string line)
        {
            // A null separator splits on any whitespace and empty entries are dropped, so "  tap
            // 10 20 " gives ["tap", "10", "20"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // A blank line does nothing and the player keeps running.
                return true;
            }
            try
            {
                // A missing argument throws IndexOutOfRangeException and a bad number throws
                // FormatException; both are reported below. "frames" uses int.Parse, so "frames
                // 1.5" is a bad command.
                switch (words[0])
                {
                    case "frames": EngineLoop.RunFrames(int.Parse(words[1])); break;
                    case "wait": EngineLoop.RunFrames(Frames(Number(words[1]))); break;
                    case "click": Click(Rest(words, 1)); break;
                    case "tap": Tap(new Vector2(Number(words[1]), Number(words[2]))); break;
                    case "doubletap": DoubleTap(new Vector2(Number(words[1]), Number(words[2]))); break;
                    case "swipe": Swipe(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4]))); break;
                    case "hold": Hold(new Vector2(Number(words[1]), Number(words[2])), Number(words[3])); break;
                    case "tapon": TapOn(Rest(words, 1)); break;
                    case "drag": Drag(words[1], words.Skip(2).ToArray()); break;
                    // With no duration given, the key is held for 0.1 s, which is 6 frames.
                    case "key": Key(words[1], words.Length > 2 ? Number(words[2]) : 0.1f); break;
                    case "dump": output.Write(Dump(words.Length > 1 ? Rest(words, 1) : null)); break;
                    case "quit": Application.Quit(); break;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                output.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
            }
            // Returns false once EngineLoop reports a quit request, whichever command caused it.
            return !EngineLoop.QuitRequested;
        }

        /// <summary>An NGUI click on the named object or, where none is, a press of the immediate-mode GUI button of that text.</summary>
        public void Click(string name)
        {
            GameObject target = GameObject.Find(name);
            if (target != null)
            {
                // The NGUI click is delivered inside a single frame.
                EngineLoop.RunFrame(() => UICamera.Click(target));
            }
            else if (GUI.Drawn.Values.Any(drawn => drawn.Contains("button \"" + name + "\"")))
            {
                // The click is reported only when a recorded GUI line holds exactly button "name".
                // The frame that follows lets the drawing code see GUI.Pressed.
                GUI.Pressed = name;
                EngineLoop.RunFrames(1);
            }
            else
            {
                output.WriteLine("not found: " + name);
            }
        }

        public void Tap(Vector2 position)
        {
            Press(position, 1, 1);
        }

        public void DoubleTap(Vector2 position)
        {
            Press(position, 1, 1);
            // The first tap uses 3 frames and this adds 6 more; the second press then carries
            // tapCount 2.
            EngineLoop.RunFrames(6);
            Press(position, 1, 2);
        }

        public void Hold(Vector2 position, float seconds)
        {
            // Clamped to at least one frame, so "hold x y 0" still gives a tap. For example, 2 s
            // gives Began, 119 Stationary frames, then Ended.
            Press(position, Math.Max(1, Frames(seconds)), 1);
        }

        public void Swipe(Vector2 from, Vector2 to)
        {
            Touch(TouchPhase.Began, from, Vector2.zero, 1);
            Vector2 last = from;
            for (int i = 1; i <= SWIPE_FRAMES; i++)
            {
                // Equal steps from the start point; a swipe from (0,0) to (80,0) moves 10 each
                // frame, and that is the delta sent.
                Vector2 now = Vector2.Lerp(from, to, i / (float)SWIPE_FRAMES);
                Touch(TouchPhase.Moved, now, now - last, 1);
                last = now;
            }
            Touch(TouchPhase.Ended, to, Vector2.zero, 1);
            Release();
        }

        public void TapOn(string name)
        {
            GameObject target = Find(name);
            if (target == null)
            {
                return;
            }
            if (Camera.main == null)
            {
                output.WriteLine("no main camera");
                return;
            }
            Vector3 point = Camera.main.WorldToScreenPoint(target.transform.position);
            // A z of zero or less means the point lies behind the camera; x and y must fall inside
            // the screen.
            if (point.z <= 0f || point.x < 0f || point.x > Screen.width || point.y < 0f || point.y > Screen.height)
            {
                output.WriteLine("off the screen: " + name);
                return;
            }
            // Logs the tapped point rounded to whole pixels.
            output.WriteLine("tap at " + point.x.ToString("0", CultureInfo.InvariantCulture) + " " + point.y.ToString("0", CultureInfo.InvariantCulture));
            Tap(new Vector2(point.x, point.y));
        }

        /// <summary>An NGUI drag of the named object onto another (looked up once the drag has started, as a finger would find
        /// what the drag shows) or onto a screen point "X Y".</summary>
        public void Drag(string name, string[] onto)
        {
            // A point is used only when exactly two words both parse as numbers: "10 20" is a
            // point, while "Slot 2" is joined back into an object name.
            Vector2? point = onto.Length == 2
                && float.TryParse(onto[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(onto[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float y)
                ? new Vector2(x, y) : (Vector2?)null;
            string surfaceName = point.HasValue ? null : string.Join(" ", onto);
            GameObject item = Find(name);
            // If the item is not found or DragStart returns null, nothing is dragged.
            UICamera.MouseOrTouch touch = item != null ? UICamera.DragStart(item) : null;
            if (touch != null)
            {
                GameObject surface = point.HasValue ? null : Find(surfaceName);
                // The drop goes to the given point, else to the surface's screen point; if the
                // surface was not found, it drops where the touch already is.
                UICamera.DragEnd(touch, surface, point ?? (surface != null ? UICamera.ScreenPoint(surface) : touch.pos));
                EngineLoop.RunFrames(1);
            }
        }

        public void Key(string name, float seconds)
        {
            // The name is matched case-insensitively; an unknown name throws ArgumentException,
            // which Run reports.
            KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
            Input.SetKey(key, true);
            EngineLoop.RunFrames(Math.Max(1, Frames(seconds)));
            Input.SetKey(key, false);
            // The extra frame after key-up lets scripts see the release.
            EngineLoop.RunFrames(1);
        }

        /// <summary>The active objects (or the one named and its children) with their texts, sprites, buttons and positions.</summary>
        public static string Dump(string name)
        {
            StringBuilder text = new StringBuilder();
            if (name != null)
            {
                GameObject target = GameObject.Find(name);
                if (target == null)
                {
                    return "not found: " + name + "\n";
                }
                DumpObject(target.transform, 0, text);
            }
            else
            {
                // Roots are sorted by name so repeated dumps list them in the same order.
                foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.transform.parent == null).OrderBy(go => go.name))
                {
                    DumpObject(root.transform, 0, text);
                }
            }
            return text.ToString();
        }

        private static void DumpObject(Transform transform, int depth, StringBuilder text)
        {
            // An inactive object is skipped together with its whole subtree.
            if (!transform.gameObject.activeInHierarchy)
            {
                return;
            }
            Vector3 position = transform.position;
            // Indents 2 spaces per depth and prints positions in invariant culture to two
            // decimals, such as "  Button (1.5, 0, 0)".
            text.Append(' ', depth * 2).Append(transform.name).Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", position.x, position.y, position.z));
            UILabel label = transform.GetComponent<UILabel>();
            if (label != null && label.enabled)
            {
                text.Append(" label \"").Append(label.text).Append('"');
            }
            UISprite sprite = transform.GetComponent<UISprite>();
            if (sprite != null && sprite.enabled)
            {
                text.Append(" sprite ").Append(sprite.spriteName);
            }
            SpriteRenderer renderer = transform.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                // Alpha is printed whether or not the renderer is enabled.
                text.Append(string.Format(CultureInfo.InvariantCulture, " alpha {0:0.##}", renderer.color.a));
            }
            UIButton button = transform.GetComponent<UIButton>();
            if (button != null)
            {
                text.Append(button.isEnabled ? " button" : " button(disabled)");
            }
            ETCBase control = transform.GetComponent<ETCBase>();
            if (control != null)
            {
                text.Append(string.Format(CultureInfo.InvariantCulture, " on-screen control at {0:0} {1:0}", control.Center().x, control.Center().y));
            }
            text.Append('\n');
            foreach (MonoBehaviour script in transform.GetComponents<MonoBehaviour>())
            {
                // Lines recorded for each script's immediate-mode GUI are printed one level
                // deeper, each with the prefix "gui".
                if (GUI.Drawn.TryGetValue(script, out System.Collections.Generic.List<string> drawn))
                {
                    drawn.ForEach(line => text.Append(' ', depth * 2 + 2).Append("gui ").Append(line).Append('\n'));
                }
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                DumpObject(transform.GetChild(i), depth + 1, text);
            }
        }

        /// <summary>
        /// Takes heldFrames + 2 frames: Began, heldFrames − 1 Stationary frames, Ended, then the
        /// release.
        /// </summary>
        private void Press(Vector2 position, int heldFrames, int tapCount)
        {
            Touch(TouchPhase.Began, position, Vector2.zero, tapCount);
            for (int i = 1; i < heldFrames; i++)
            {
                Touch(TouchPhase.Stationary, position, Vector2.zero, tapCount);
            }
            Touch(TouchPhase.Ended, position, Vector2.zero, tapCount);
            Release();
        }

        /// <summary>
        /// Sends a single touch on finger 0 and mirrors it to the mouse, so touch and mouse readers
        /// see the same input. The button is down except on Ended or Canceled, and one frame is
        /// run.
        /// </summary>
        private static void Touch(TouchPhase phase, Vector2 position, Vector2 delta, int tapCount)
        {
            Touch touch = new Touch();
            touch.fingerId = 0;
            touch.position = position;
            touch.deltaPosition = delta;
            touch.deltaTime = 1f / FRAMES_PER_SECOND;
            touch.tapCount = tapCount;
            touch.phase = phase;
            Input.SetTouches(touch);
            Input.SetMouse(new Vector3(position.x, position.y, 0f));
            Input.SetMouseButton(0, phase != TouchPhase.Ended && phase != TouchPhase.Canceled);
            EngineLoop.RunFrames(1);
        }

        private static void Release()
        {
            // With no arguments, no touch is active during the following frame.
            Input.SetTouches();
            EngineLoop.RunFrames(1);
        }

        /// <summary>
        /// Like GameObject.Find, but also reports a missing name; callers only need to check for
        /// null.
        /// </summary>
        private GameObject Find(string name)
        {
            GameObject target = GameObject.Find(name);
            if (target == null)
            {
                output.WriteLine("not found: " + name);
            }
            return target;
        }

        private static int Frames(float seconds)
        {
            // Math.Round rounds halves to even; 0.1 s gives 6 frames. Only hold and key clamp the
            // result.
            return (int)Math.Round(seconds * FRAMES_PER_SECOND);
        }

        private static float Number(string word)
        {
            // Invariant culture means "1.5" always reads as one and a half.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        private static string Rest(string[] words, int from)
        {
            // Words are rejoined with single spaces, so runs of spaces inside a name collapse to
            // one.
            return string.Join(" ", words.Skip(from));
        }
    }
}
