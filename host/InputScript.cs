/*
 * Replays a text script of timed input against the engine, one frame at a time. The constructor
 * strips '#' comments, splits each line on whitespace and keeps the leading frame number, the
 * remaining words and the 1-based line number. Run calls Deliver and then Engine.Step for each
 * frame, so a frame's actions are applied before that frame steps. Deliver hands each matching
 * action to Apply and rewraps its parse and argument errors with the script line. Drag actions
 * share dragStart and dragLast across frames to work out their deltas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The input of a run (README, "Input script"): one line per action, "frame action args",
    /// applied just before that frame. Gestures go by SendMessage to the object with the gesture
    /// scripts, as FingerGestures' recognizers send them; mouse, keys and touches go through
    /// Input; a click sends OnClick to the named object, as NGUI does.
    /// </summary>
    public class InputScript
    {
        /// <summary>The object that carries TapScript, DragScript, PinchToZoom and SwipeScript.</summary>
        public const string GestureObject = "Map Gestures";

        /// <summary>
        /// Kept in file order, so several actions on one frame run in the order written. Frame
        /// numbers are not range-checked: a frame below 1 or above the count given to Run is never
        /// delivered by Run.
        /// </summary>
        readonly List<(int frame, string[] words, int line)> actions = new List<(int, string[], int)>();
        /// <summary>
        /// Set by a drag line in the Started phase and carried from one drag line to the next;
        /// before any such line both are zero.
        /// </summary>
        Vector2 dragStart, dragLast;

        public InputScript(IEnumerable<string> lines)
        {
            int number = 0;
            foreach (string line in lines)
            {
                number++;
                // Text after '#' is dropped, and a null separator array splits on whitespace. For
                // example, "12 tap 100 200 # note" gives frame 12 and the action "tap 100 200".
                // Blank and comment-only lines give no words and are skipped, but they still count
                // toward the line number.
                string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                {
                    // A frame word that is not an integer throws here, while reading, without the
                    // line number. A line with a frame and nothing else becomes an empty action,
                    // which fails later in Apply and is reported with its line.
                    actions.Add((int.Parse(words[0]), words.Skip(1).ToArray(), number));
                }
            }
        }

        public static InputScript Read(string file) => new InputScript(File.ReadAllLines(file));

        /// <summary>Runs the frames, each after its actions.</summary>
        public void Run(int frames)
        {
            for (int frame = 1; frame <= frames; frame++)
            {
                Deliver(frame);
                Engine.Step();
            }
        }

        /// <summary>Applies the actions of the frame about to run.</summary>
        public void Deliver(int frame)
        {
            foreach (var action in actions.Where(a => a.frame == frame))
            {
                Console.WriteLine("input " + frame + ": " + string.Join(" ", action.words));
                try
                {
                    Apply(action.words);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    // Only these three exception types are wrapped with the line; any other
                    // exception passes through unchanged.
                    throw new FormatException("input line " + action.line + ": " + string.Join(" ", action.words), e);
                }
            }
        }

        void Apply(string[] w)
        {
            // Numbers parse with the invariant culture, so "1.5" reads the same in every locale. P
            // takes two neighbouring words as x and y.
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            Vector2 P(int i) => new Vector2(F(i), F(i + 1));
            // Only the words "down" and "up" are accepted; any other word is a FormatException.
            bool Down(int i) => w[i] == "down" ? true : w[i] == "up" ? false : throw new FormatException();
            T Enum<T>(string name) where T : struct => (T)System.Enum.Parse(typeof(T), name, true);
            switch (w[0])
            {
                case "tap":
                    Gestures().SendMessage("OnTap", new TapGesture(P(1)));
                    break;
                case "drag":
                    ContinuousGesturePhase phase = Enum<ContinuousGesturePhase>(w[1]);
                    Vector2 at = P(2);
                    if (phase == ContinuousGesturePhase.Started)
                    {
                        dragStart = dragLast = at;
                    }
                    // Example: "drag started 100 100" sends a step and total of (0,0). A later
                    // drag line at 130 110 sends (30,10) and (30,10), and one after it at 150 110
                    // sends (20,0) and (50,10).
                    Gestures().SendMessage("OnDragGesture", new DragGesture(phase, at, at - dragLast, at - dragStart));
                    dragLast = at;
                    break;
                case "pinch":
                    Gestures().SendMessage("OnPinch", new PinchGesture(Enum<ContinuousGesturePhase>(w[1]), F(2)));
                    break;
                case "swipe":
                    Gestures().SendMessage("OnSwipe", new SwipeGesture(P(1), P(3), F(5)));
                    break;
                case "key":
                    Input.SetKey(Enum<KeyCode>(w[1]), Down(2));
                    break;
                case "mouse":
                    Input.SetMousePosition(P(1));
                    break;
                case "button":
                    Input.SetMouseButton(int.Parse(w[1]), Down(2));
                    break;
                case "touch":
                    // "touch none" clears the touches; otherwise a single touch replaces them, so
                    // only one finger can be scripted at a time.
                    Input.SetTouches(w[1] == "none" ? new Touch[0] : new[] { new Touch { phase = Enum<TouchPhase>(w[1]), position = P(2) } });
                    break;
                case "touchsupported":
                    Input.SetTouchSupported(bool.Parse(w[1]));
                    break;
                case "click":
                    // The rest of the line is joined back with single spaces so names containing
                    // spaces work, as in "click Trackup Button". An unknown name raises an
                    // ArgumentException, which Deliver rewraps with the line.
                    string name = string.Join(" ", w.Skip(1));
                    (GameObject.Find(name) ?? throw new ArgumentException("no object " + name)).SendMessage("OnClick");
                    break;
                case "wait":
                    // Blocks for that many real milliseconds; no frame is stepped while waiting.
                    System.Threading.Thread.Sleep(int.Parse(w[1]));
                    break;
                case "dump":
                    Console.Write(Dump(string.Join(" ", w.Skip(1))));
                    break;
                default:
                    throw new FormatException();
            }
        }

        static GameObject Gestures() => GameObject.Find(GestureObject);

        /// <summary>The scene dump's lines of the object at that path and of its children.</summary>
        static string Dump(string path)
        {
            var text = new StringBuilder();
            bool inside = false;
            // A line that begins without a space starts an entry. It decides, for itself and the
            // indented lines after it, whether they are copied.
            foreach (string line in Engine.DumpScene().Split('\n'))
            {
                if (!line.StartsWith(" "))
                {
                    // The path matches itself, the path followed by " active" or " inactive", and
                    // anything below it after "/". So "Network" takes "Network/Tcp Interaction"
                    // but not "Network2".
                    inside = line == path || line.StartsWith(path + " active") || line.StartsWith(path + " inactive") || line.StartsWith(path + "/");
                }
                if (inside)
                {
                    text.Append(line).Append('\n');
                }
            }
            return text.ToString();
        }
    }
}
