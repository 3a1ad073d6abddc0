// Stand-in for the Unity engine (part: the console, which is the stand-in's screen and input).
// A form is an active object with a Canvas whose nearest Canvas ancestor is a root canvas (one with no Canvas
// above it), or a root canvas with no Canvas below it. Forms are listed by Canvas.sortingOrder, then hierarchy order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class ConsoleCommands
    {
        internal static readonly Dictionary<string, Action<string[]>> Custom = new Dictionary<string, Action<string[]>>(StringComparer.OrdinalIgnoreCase);

        internal static void Execute(string line)
        {
            if (line == null) return;
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            List<(string word, int end)> words = Tokenize(line);
            string cmd = words[0].word;
            var args = new string[words.Count - 1];
            for (int i = 1; i < words.Count; i++) args[i - 1] = words[i].word;
            try
            {
                switch (cmd.ToLowerInvariant())
                {
                    case "show": Show(); break;
                    case "click": Click(args); break;
                    case "type": TypeText(args, words.Count > 2 ? Unquote(line.Substring(words[1].end).Trim()) : ""); break;
                    case "toggle": Toggle(args); break;
                    case "slide": Slide(args); break;
                    case "choose": Choose(args); break;
                    case "drag": Drag(args); break;
                    case "key": Key(args); break;
                    case "mouse": Mouse(args); break;
                    case "camera": CameraView(args); break;
                    case "wait": Wait(args); break;
                    case "quit": Application.Quit(); break;
                    default:
                        if (Custom.TryGetValue(cmd, out Action<string[]> handler)) handler(args);
                        else Say("unknown command " + cmd);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Say(string message) { Console.WriteLine("console: " + message); }

        private static List<(string, int)> Tokenize(string line)
        {
            var list = new List<(string, int)>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                    continue;
                }
                var sb = new StringBuilder();
                if (line[i] == '"')
                {
                    for (i++; i < line.Length && line[i] != '"'; i++) sb.Append(line[i]);
                    i++;
                }
                else
                {
                    for (; i < line.Length && !char.IsWhiteSpace(line[i]); i++) sb.Append(line[i]);
                }
                list.Add((sb.ToString(), Math.Min(i, line.Length)));
            }
            return list;
        }

        private static string Unquote(string s) { return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s; }

        private static float Number(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

        /// <summary>A clone's name without Unity's "(Clone)" suffixes.</summary>
        internal static string Display(string name)
        {
            while (name.EndsWith("(Clone)")) name = name.Substring(0, name.Length - 7);
            return name;
        }

        internal static List<GameObject> OpenForms()
        {
            var forms = new List<(GameObject go, int order, int index)>();
            int index = 0;
            foreach (GameObject go in Runtime.AllSceneObjects())
            {
                index++;
                Canvas canvas = go.Find<Canvas>();
                if (!go.m_activeCached || canvas == null || !canvas.enabled) continue;
                GameObject above = CanvasAbove(go);
                if (above == null ? HasCanvasBelow(go) : CanvasAbove(above) != null) continue;
                forms.Add((go, canvas.sortingOrder, index));
            }
            forms.Sort((a, b) => a.order != b.order ? a.order.CompareTo(b.order) : a.index.CompareTo(b.index));
            return forms.ConvertAll(f => f.go);
        }

        private static GameObject CanvasAbove(GameObject go)
        {
            for (Transform t = go.transform.m_parent; t != null; t = t.m_parent)
            {
                if (t.m_gameObject.Find<Canvas>() != null) return t.m_gameObject;
            }
            return null;
        }

        private static bool HasCanvasBelow(GameObject go)
        {
            foreach (Transform c in go.transform.m_children)
            {
                if (c.m_gameObject.m_activeSelf && (c.m_gameObject.Find<Canvas>() != null || HasCanvasBelow(c.m_gameObject))) return true;
            }
            return false;
        }

        /// <summary>The object and its active descendants, in hierarchy order.</summary>
        internal static List<GameObject> ActiveTree(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<GameObject>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!go.m_activeSelf) continue;
                list.Add(go);
                for (int i = go.transform.m_children.Count - 1; i >= 0; i--) stack.Push(go.transform.m_children[i].m_gameObject);
            }
            return list;
        }

        private static void Show()
        {
            var sb = new StringBuilder("== show ==\n");
            foreach (GameObject form in OpenForms())
            {
                sb.Append('[').Append(Display(form.m_name)).Append("]\n");
                foreach (Transform c in form.transform.m_children) Describe(c.m_gameObject, 1, sb);
            }
            sb.Append("== end ==");
            Console.WriteLine(sb.ToString());
        }

        private static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.m_activeSelf) return;
            sb.Append(' ', depth * 2).Append(Display(go.m_name)).Append(State(go)).Append('\n');
            foreach (Transform c in go.transform.m_children) Describe(c.m_gameObject, depth + 1, sb);
        }

        private static string F(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }
        private static string Quote(string s) { return "\"" + (s ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n") + "\""; }

        internal static string State(GameObject go)
        {
            var sb = new StringBuilder();
            Text text = go.Find<Text>();
            if (text != null) sb.Append(": ").Append(Quote(text.text));
            InputField input = go.Find<InputField>();
            if (input != null) sb.Append(" [input] ").Append(Quote(input.text));
            UI.Toggle toggle = go.Find<UI.Toggle>();
            if (toggle != null) sb.Append(toggle.isOn ? " [on]" : " [off]");
            Slider slider = go.Find<Slider>();
            if (slider != null) sb.Append(" [slider ").Append(F(slider.value)).Append(']');
            Scrollbar bar = go.Find<Scrollbar>();
            if (bar != null) sb.Append(" [scrollbar ").Append(F(bar.size)).Append(']');
            Dropdown dd = go.Find<Dropdown>();
            if (dd != null)
            {
                string label = dd.value >= 0 && dd.value < dd.options.Count ? dd.options[dd.value].text : "";
                sb.Append(" [choice ").Append(dd.value).Append(' ').Append(Quote(label)).Append(']');
            }
            Image image = go.Find<Image>();
            if (image != null && image.sprite != null) sb.Append(" [image ").Append(image.sprite.name).Append(']');
            RawImage raw = go.Find<RawImage>();
            if (raw != null && raw.texture != null) sb.Append(" [raw ").Append(raw.texture.name).Append(']');
            Button button = go.Find<Button>();
            if (button != null) sb.Append(button.IsInteractable() ? " [button]" : " [button] [disabled]");
            return sb.ToString();
        }

        /// <summary>The N-th active object of that name in the topmost form that has N of them, else in the scene.</summary>
        private static GameObject Target(string[] args, int countArg)
        {
            if (args.Length == 0)
            {
                Say("missing object name");
                return null;
            }
            string name = args[0];
            int n = countArg > 0 && args.Length > countArg ? int.Parse(args[countArg], CultureInfo.InvariantCulture) : 1;
            List<GameObject> forms = OpenForms();
            for (int f = forms.Count - 1; f >= 0; f--)
            {
                List<GameObject> inForm = Named(ActiveTree(forms[f]), name);
                if (inForm.Count >= n) return inForm[n - 1];
            }
            List<GameObject> all = Named(Runtime.AllSceneObjects(), name);
            if (all.Count >= n) return all[n - 1];
            Say("no active object named " + name + (n > 1 ? " (" + n + ")" : ""));
            return null;
        }

        private static List<GameObject> Named(IEnumerable<GameObject> scope, string name)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in scope)
            {
                if (go.m_activeCached && (go.m_name == name || Display(go.m_name) == name)) list.Add(go);
            }
            return list;
        }

        private static PointerEventData Pointer(GameObject go)
        {
            Vector2 pos = Vector2.zero;
            if (go.transform is RectTransform rt)
            {
                Transform root = rt;
                for (Transform t = rt; t != null; t = t.m_parent)
                {
                    if (t is RectTransform && t.m_gameObject.Find<Canvas>() != null) root = t;
                }
                var rr = (RectTransform)root;
                pos = (Vector2)rr.InverseTransformPoint(rt.TransformPoint(rt.rect.center)) - rr.rect.min;
            }
            return new PointerEventData(EventSystem.current) { position = pos };
        }

        private static void Click(string[] args)
        {
            GameObject go = Target(args, 1);
            if (go == null) return;
            PointerEventData ev = Pointer(go);
            EventSystem.Bubble<IPointerDownHandler>(go, h => h.OnPointerDown(ev));
            EventSystem.Bubble<IPointerUpHandler>(go, h => h.OnPointerUp(ev));
            if (!EventSystem.Bubble<IPointerClickHandler>(go, h => h.OnPointerClick(ev))) Say(args[0] + " does not react to clicks");
        }

        private static void TypeText(string[] args, string text)
        {
            GameObject go = Target(args, 0);
            if (go == null) return;
            InputField input = go.Find<InputField>();
            if (input == null)
            {
                Say(args[0] + " has no InputField");
                return;
            }
            input.SetText(text, false);
            input.onValueChanged.Invoke(input.text);
            input.onEndEdit.Invoke(input.text);
        }

        private static void Toggle(string[] args)
        {
            GameObject go = Target(args, 1);
            if (go == null) return;
            UI.Toggle toggle = go.Find<UI.Toggle>();
            if (toggle != null) toggle.isOn = !toggle.isOn;
            else Click(args);
        }

        private static void Slide(string[] args)
        {
            GameObject go = Target(args, 0);
            if (go == null) return;
            float v = Number(args[1]);
            Slider slider = go.Find<Slider>();
            Scrollbar bar = go.Find<Scrollbar>();
            if (slider != null) slider.value = v;
            else if (bar != null) bar.value = v;
            else Say(args[0] + " has no Slider");
        }

        private static void Choose(string[] args)
        {
            GameObject go = Target(args, 0);
            if (go == null) return;
            Dropdown dd = go.Find<Dropdown>();
            if (dd != null) dd.value = int.Parse(args[1], CultureInfo.InvariantCulture);
            else Say(args[0] + " has no Dropdown");
        }

        private static void Drag(string[] args)
        {
            GameObject go = Target(args, 1);
            if (go == null) return;
            PointerEventData ev = Pointer(go);
            EventSystem.Bubble<IBeginDragHandler>(go, h => h.OnBeginDrag(ev));
            bool any = EventSystem.Bubble<IDragHandler>(go, h => h.OnDrag(ev));
            if (!EventSystem.Bubble<IEndDragHandler>(go, h => h.OnEndDrag(ev)) && !any) Say(args[0] + " does not react to drags");
        }

        private static void Key(string[] args)
        {
            if (args.Length > 0 && Enum.TryParse(args[0], true, out KeyCode key)) Input.Press(key);
            else Say("unknown key " + (args.Length > 0 ? args[0] : ""));
        }

        private static void Mouse(string[] args)
        {
            if (args.Length >= 2) Input.s_mousePosition = new Vector3(Number(args[0]), Number(args[1]), 0);
            Input.Press(KeyCode.Mouse0);
        }

        /// <summary>What the camera sees from now on: the picture in that PNG file (no file: blank again).</summary>
        private static void CameraView(string[] args)
        {
            if (args.Length == 0)
            {
                WebCamTexture.s_view = null;
                return;
            }
            var tex = new Texture2D(2, 2) { name = System.IO.Path.GetFileName(args[0]) };
            if (System.IO.File.Exists(args[0]) && tex.Decode(System.IO.File.ReadAllBytes(args[0]))) WebCamTexture.s_view = tex;
            else Say("cannot read picture " + args[0]);
        }

        private static void Wait(string[] args)
        {
            double seconds = args.Length > 0 ? Number(args[0]) : 0;
            if (EngineHost.s_inRun) EngineHost.s_waitUntil = EngineHost.Now + seconds;
            else EngineHost.RunFramesFor(seconds);
        }
    }
}
