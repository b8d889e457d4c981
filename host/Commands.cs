// The host's commands: the user's clicks, typing, keys and mouse, passed on to the game, and a dump
// of what the screen would show.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using InteliMap;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Turns text commands into simulated input and engine frames; a command that changes input or
    /// a control runs at least one frame after it, so the game's update code sees the change.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Returns false only for "quit", which ends the host's read loop; an unknown command or a
        /// missing object just prints a message. Empty entries are dropped, so runs of spaces count
        /// as one.
        /// </summary>
        public static bool Run(string line)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            // Echoed with "> " so the log pairs each command with the lines its frames print.
            Console.WriteLine("> " + line);
            switch (w[0])
            {
                case "quit": return false;
                case "frames": Frames(int.Parse(w[1])); return true;
                case "key": Input.PressKey(Key(w[1])); Frames(1); return true;
                case "hold":
                    // Keys are joined by '+': "hold LeftShift+A 30" holds both for 30 frames, then
                    // releases both without a further frame.
                    foreach (string k in w[1].Split('+')) Input.SetKey(Key(k), true);
                    Frames(int.Parse(w[2]));
                    foreach (string k in w[1].Split('+')) Input.SetKey(Key(k), false);
                    return true;
                case "mouse": Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0); Frames(1); return true;
                // The axis is set for exactly one frame and zeroed again, so each command is one
                // scroll step.
                case "wheel": Input.SetAxis("Mouse ScrollWheel", F(w[1])); Frames(1); Input.SetAxis("Mouse ScrollWheel", 0); return true;
                // This guarded case must stand before the plain "wait" case below, which would
                // otherwise take every "wait" line; with a number it waits that many milliseconds
                // of real time.
                case "wait" when w.Length > 1:
                    var clock = System.Diagnostics.Stopwatch.StartNew();
                    // At least one frame runs even for "wait 0"; "wait 100" runs about six or
                    // seven, since 16 ms sleeps pass 100 ms after six or seven rounds.
                    do { Frames(1); System.Threading.Thread.Sleep(16); } while (clock.ElapsedMilliseconds < int.Parse(w[1]));
                    return true;
                case "tap":
                    Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
                    Input.SetMouseButton(0, true);
                    Frames(1);
                    Input.SetMouseButton(0, false);
                    Frames(1);
                    return true;
                case "wait": Wait(); return true;
                case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); return true;
                case "scene": SceneManager.LoadScene(w[1]); Frames(1); return true;
                // Two numbers after "click" are a world point; the guard needs exactly three words
                // and both to parse, so "click 3 4" presses at world (3, 4) while "click Start"
                // falls through to the name lookup below.
                case "click" when w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y):
                    Press(new Vector3(x, y, 0));
                    return true;
            }
            // A name may hold spaces where it is the command's last word.
            string name = w[0] is "type" or "choose" or "slide" ? w[1] : string.Join(" ", w.Skip(1));
            // Only a command with words after it looks up an object, so a bare "dump" prints the
            // whole scene and any other bare word not handled above is reported as an unknown
            // command.
            GameObject go = w.Length > 1 ? Find(name) : null;
            if (w[0] == "dump" && w.Length == 1)
            {
                Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
                foreach (GameObject root in EngineLoop.live.Where(g => g.transform.parent == null).ToArray()) Dump(root, 0);
                return true;
            }
            if (go == null)
            {
                Console.WriteLine(w.Length > 1 ? "no object named " + name : "unknown command " + w[0]);
                return true;
            }
            switch (w[0])
            {
                case "dump": Dump(go, 0); return true;
                // Invokes onClick directly, skipping pointer hit tests, and only while the button
                // is interactable and active; it becomes the selected object first for handlers
                // that read the selection. The refusal also breaks to the frame below.
                case "click" when go.GetComponent<Button>() is Button b:
                    if (!b.interactable || !go.activeInHierarchy) { Console.WriteLine(name + " is not interactable"); break; }
                    if (EventSystem.current) EventSystem.current.currentSelectedGameObject = go;
                    b.onClick.Invoke();
                    break;
                case "click": Press(go.transform.position); return true;
                case "type" when go.GetComponent<TMP_InputField>() is TMP_InputField f:
                    // The text is every word after the name joined by single spaces, so runs of
                    // spaces inside it collapse to one.
                    f.Type(string.Join(" ", w.Skip(2)));
                    break;
                case "select" when go.GetComponent<TMP_InputField>() is TMP_InputField f: f.onSelect.Invoke(f.text); break;
                case "toggle" when go.GetComponent<Toggle>() is Toggle t: t.isOn = !t.isOn; break;
                // Takes an option index, not its text: "choose NAME 2" sets the third option.
                case "choose" when go.GetComponent<TMP_Dropdown>() is TMP_Dropdown d: d.value = int.Parse(w[2]); break;
                case "slide" when go.GetComponent<Slider>() is Slider sl: sl.value = F(w[2]); break;
                default: Console.WriteLine("cannot " + w[0] + " " + name); return true;
            }
            Frames(1);
            return true;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) EngineLoop.Frame();
        }

        // Presses and releases the left button with the mouse over a world point of the main camera.
        static void Press(Vector3 world)
        {
            Camera c = Camera.main;
            // World units per screen pixel for an orthographic camera: with size 5 and a screen
            // 1000 pixels high, k is 2 × 5 / 1000 = 0.01.
            float k = 2 * c.orthographicSize / Camera.ScreenHeight;
            Vector3 p = c.transform.position;
            // The offset from the camera divided by k, measured from the screen centre: with the
            // camera at (0, 0) and k 0.01, world (1, 0) lands 100 pixels right of centre.
            Input.mousePosition = new Vector3((world.x - p.x) / k + Camera.ScreenWidth / 2f, (world.y - p.y) / k + Camera.ScreenHeight / 2f, 0);
            Input.SetMouseButton(0, true);
            Frames(1);
            Input.SetMouseButton(0, false);
            Frames(1);
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static KeyCode Key(string s) => Enum.Parse<KeyCode>(s, true);

        // NAME#N is the N-th object of that name (active ones first, then in creation order).
        static GameObject Find(string name)
        {
            int at = name.LastIndexOf('#'), n = 1;
            // A '#' counts only past the first character and before an integer: "Item#2" is the
            // second Item, while "#3" and "A#b" stay whole names. A failed TryParse leaves n at 0,
            // and the clamp below turns it back to 1.
            if (at > 0 && int.TryParse(name[(at + 1)..], out n)) name = name[..at];
            // OrderBy is stable, so active objects come first and each group keeps the order of
            // EngineLoop.live; a number past the count gives null.
            return EngineLoop.live.Where(go => go.name == name).OrderBy(go => go.activeInHierarchy ? 0 : 1).Skip(Math.Max(n, 1) - 1).FirstOrDefault();
        }

        // Runs frames, a little apart as real frames are, until no web request has been out for five frames (at most
        // ten seconds), so that the services' answers have arrived.
        static void Wait()
        {
            var clock = Stopwatch.StartNew();
            // idle counts frames in a row with no request in flight, and any request seen resets
            // it, so the loop runs at least five frames and ends after five quiet ones or ten
            // seconds, whichever comes first.
            for (int idle = 0; idle < 5 && clock.Elapsed.TotalSeconds < 10;)
            {
                Frames(1);
                Thread.Sleep(10);
                idle = UnityWebRequest.inFlight > 0 ? 0 : idle + 1;
            }
        }

        /// <summary>
        /// Drags in screen pixels by calling the drag handlers of every active object, not only the
        /// one under the pointer, across ten equal steps with one frame after each.
        /// </summary>
        static void Drag(Vector2 from, Vector2 to)
        {
            const int steps = 10;
            var data = new PointerEventData { position = from };
            Input.mousePosition = from;
            Input.SetMouseButton(0, true);
            Frames(1);
            foreach (var h in Handlers<IBeginDragHandler>()) h.OnBeginDrag(data);
            for (int i = 1; i <= steps; i++)
            {
                // Step i lies i / 10 of the way: from (0, 0) to (100, 0), each step moves (10, 0),
                // and the delta is taken from the previous step's position, starting at from.
                Vector2 next = Vector2.Lerp(from, to, i / (float)steps);
                data = new PointerEventData { position = next, delta = next - data.position };
                Input.mousePosition = next;
                foreach (var h in Handlers<IDragHandler>()) h.OnDrag(data);
                Frames(1);
            }
            foreach (var h in Handlers<IEndDragHandler>()) h.OnEndDrag(data);
            Input.SetMouseButton(0, false);
            Frames(1);
        }

        static T[] Handlers<T>() =>
            EngineLoop.live.Where(go => go.activeInHierarchy).SelectMany(go => go.eComponents.OfType<T>()).ToArray();

        // A tile by its name, or one made at run time by its sprite's size.
        static string TileName(TileBase t) => t.name != "" ? t.name : t is Tile { sprite: Sprite s } ? $"unnamed {s.texture.width}x{s.texture.height}" : "unnamed";

        // A sprite's name, or for a sprite made from loaded image data its size and a short hash of the data.
        static string Label(Sprite sprite) =>
            !string.IsNullOrEmpty(sprite.name) || sprite.texture?.EncodeToPNG() is not byte[] png ? sprite.name
                : $"png{sprite.texture.width}x{sprite.texture.height}#{Convert.ToHexString(System.Security.Cryptography.MD5.HashData(png))[..6]}";

        /// <summary>
        /// Prints one line per object, indented two spaces per level, then its children one level
        /// deeper in transform order; numbers use the invariant culture and at most two decimals,
        /// e.g. pos=(3.2, -3.2).
        /// </summary>
        static void Dump(GameObject go, int depth)
        {
            var s = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
            if (!go.activeSelf) s.Append(" [inactive]");
            Vector3 p = go.transform.position;
            s.Append(FormattableString.Invariant($" pos=({p.x:0.##}, {p.y:0.##})"));
            Vector3 scale = go.transform.localScale, angles = go.transform.localEulerAngles;
            // Scale is left out when x and y are both 1, and written as one number when they
            // match, e.g. scale=2 or scale=(2, 0.5).
            if (scale.x != 1 || scale.y != 1)
                s.Append(scale.x == scale.y ? FormattableString.Invariant($" scale={scale.x:0.##}") : FormattableString.Invariant($" scale=({scale.x:0.##}, {scale.y:0.##})"));
            if (angles.z != 0) s.Append(FormattableString.Invariant($" rot={angles.z:0.##}"));
            // Each component adds at most its first matching case; one with no case, or whose
            // guard fails (no sprite, a dropdown value past its options), adds nothing.
            foreach (Component c in go.eComponents)
            {
                switch (c)
                {
                    case SpriteRenderer r when r.sprite != null:
                        s.Append(" sprite=").Append(Label(r.sprite)).Append(r.flipX ? " flipX" : "").Append(r.flipY ? " flipY" : "");
                        if (!r.color.Equals(Color.white)) s.Append(" color=").Append(r.color);
                        break;
                    case PolygonCollider2D pc: s.Append(" collider=").Append(pc.enabled ? pc.points.Length + " points" : "off"); break;
                    case Image i when i.sprite != null: s.Append(" image=").Append(Label(i.sprite)); break;
                    case BoxCollider2D b: s.Append(FormattableString.Invariant($" box=({b.size.x:0.###}, {b.size.y:0.###})")); break;
                    case Text t: s.Append(" text=\"").Append(t.text).Append('"'); break;
                    case TMP_Text t: s.Append(" text=\"").Append(t.text).Append('"').Append(t.color.a < 1 ? FormattableString.Invariant($" alpha={t.color.a:0.##}") : ""); break;
                    case TMP_InputField f: s.Append(" input=\"").Append(f.text).Append('"'); break;
                    case Toggle t: s.Append(" on=").Append(t.isOn); break;
                    case TMP_Dropdown d when d.options.Count > d.value: s.Append(" choice=\"").Append(d.options[d.value].text).Append('"'); break;
                    case Tilemap m:
                        // Total tile count, then counts per tile name sorted by name, e.g. tiles=3
                        // (grass 2, wall 1).
                        s.Append(" tiles=").Append(m.Tiles.Count()).Append(" (")
                            .AppendJoin(", ", m.Tiles.GroupBy(TileName).OrderBy(g => g.Key).Select(g => g.Key + " " + g.Count())).Append(')');
                        break;
                    case Slider sl: s.Append(" value=").Append(sl.value.ToString(CultureInfo.InvariantCulture)); break;
                    case Camera cam: s.Append(" size=").Append(cam.orthographicSize.ToString(CultureInfo.InvariantCulture)); break;
                    case InteliMapGenerator g: s.Append(" generations=").Append(g.generations); break;
                }
            }
            Console.WriteLine(s);
            for (int i = 0; i < go.transform.childCount; i++) Dump(go.transform.GetChild(i).gameObject, depth + 1);
        }
    }
}
