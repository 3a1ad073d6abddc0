// Stand-in for the Unity engine (part: Resources): there are no assets, so Load builds blank placeholders.
//
// A GameObject prefab "<path>" is built once per path and cached (it is not in the running scene; no messages run on
// it; Instantiate copies it): a root named after the last path segment, with RectTransform and Canvas, carrying the
// MonoBehaviour whose class name equals that name, if one is loaded. Each serialized field of that script (public,
// or [SerializeField], base classes included) whose type is an engine object gets a child of the field's name with
// that component (GameObject, Transform, Text, Button, a game MonoBehaviour, ...); Sprite, AudioClip and Texture
// fields get blank assets of the field's name; array and List fields get the length the view file gives
// (default 0), elements named field name + index (0-based). Game MonoBehaviours on children are filled the same
// way, three levels deep. Objects built here answer GetComponent<T> / GetComponentInChildren<T> by adding a missing
// T, as the real prefab would have had it; a game script added so gets its serialized fields filled the same way.
//
// View file: "<EngineHost.ResourcesFolder>/<path>.json" adds what reflection cannot know. Format (comments and
// trailing commas allowed); a node is an object, or as a shorthand a list of component names, or one name:
//   {
//     "active": false,                  // the node starts inactive (default true)
//     "components": ["Button", "Image"], // type names: UnityEngine, UnityEngine.UI, EventSystems, or any loaded type
//     "text": "OK",                      // Text or InputField text (adds a Text when the node has neither)
//     "sprite": "icon",                  // Image.sprite = blank sprite of that name (adds an Image when missing)
//     "options": ["中文", "English"],     // Dropdown options (adds a Dropdown when missing)
//     "fields": { "UIShowStyle": 0, "Duration": 0.2, "maxValue": 100, "content": "ContainerSong" },
//                                        // values for serialized fields of the node's scripts, or public
//                                        // properties/fields of its engine components; enums as numbers or names;
//                                        // for an engine-object member a string names an object of the prefab
//                                        // (a blank asset for Sprite/AudioClip/Texture members)
//     "arrays": { "ListStar": 3, "GameObjPets": ["Pet0", "Pet1"] },  // length or element names of array fields
//     "children": { "GoDeal": { "active": false, "children": { "BtnSure": ["Button"] } }, "BtnClose": "Button" }
//                                        // children by name, in this order, before the field children; a child
//                                        // whose name matches a field anywhere below the script's object becomes
//                                        // that field's object. "children" may also be a list of nodes with "name".
//   }
// The file's top node describes the root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance;
            if (typeof(Component).IsAssignableFrom(t))
            {
                var go = Load<GameObject>(path);
                return go == null ? null : go.GetComponent(t);
            }
            string kind = t == typeof(Object) ? "GameObject" : t == typeof(Texture) ? "Texture2D" : t.Name;
            string key = kind + ":" + path;
            if (s_cache.TryGetValue(key, out Object cached) && cached) return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object made;
            switch (kind)
            {
                case "GameObject": made = Placeholders.BuildPrefab(path, name); break;
                case "Sprite": made = Sprite.Blank(name); break;
                case "AudioClip": made = new AudioClip(name, 0, 1, 44100); break;
                case "Texture2D": made = new Texture2D(100, 100) { name = name }; break;
                default: return null;
            }
            s_cache[key] = made;
            return made;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest { m_asset = Load(path, type) };
        }
    }

    internal static class Placeholders
    {
        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() },
        };

        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        private sealed class Build
        {
            internal GameObject Root;
            internal readonly Dictionary<GameObject, JsonElement> Specs = new Dictionary<GameObject, JsonElement>();
            internal readonly HashSet<Component> Populated = new HashSet<Component>();
        }

        internal static GameObject BuildPrefab(string path, string name)
        {
            var b = new Build();
            b.Root = NewObject(name, null);
            b.Root.AddComponent(typeof(Canvas));
            Type script = FindType(name, typeof(MonoBehaviour), false);
            if (script != null) b.Root.AddComponent(script);
            Structure(b, b.Root, LoadView(path));
            PopulateAll(b, b.Root, 0);
            for (int pass = 0; pass < 4; pass++)
            {
                bool more = false;
                foreach (GameObject go in Tree(b.Root)) more |= PopulateAll(b, go, 1);
                if (!more) break;
            }
            foreach (GameObject go in Tree(b.Root))
            {
                if (b.Specs.TryGetValue(go, out JsonElement spec)) Apply(b, go, spec);
            }
            return b.Root;
        }

        /// <summary>Fills the serialized fields of a game script added on demand to a placeholder, as those of the
        /// script a view names.</summary>
        internal static void Fill(GameObject go, Component script)
        {
            var b = new Build { Root = go };
            b.Populated.Add(script);
            Populate(b, go, script, 1);
            foreach (Transform c in go.transform.m_children) c.m_gameObject.UpdateActiveState();
        }

        /// <summary>A child made on demand for a placeholder (a Dropdown label, an InputField placeholder).</summary>
        internal static GameObject Child(GameObject parent, string name)
        {
            GameObject go = NewObject(name, parent);
            go.UpdateActiveState();
            return go;
        }

        private static GameObject NewObject(string name, GameObject parent)
        {
            var go = new GameObject(name, false, true) { m_placeholder = true };
            if (parent != null)
            {
                go.transform.m_parent = parent.transform;
                parent.transform.m_children.Add(go.transform);
                go.m_inScene = parent.m_inScene;
            }
            return go;
        }

        private static JsonElement LoadView(string path)
        {
            string file = Path.Combine(EngineHost.ResourcesFolder, path + ".json");
            if (!File.Exists(file)) return default;
            try
            {
                var opts = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), opts)) return doc.RootElement.Clone();
            }
            catch (Exception e)
            {
                Debug.LogError("view file " + file + ": " + e.Message);
                return default;
            }
        }

        private static JsonElement Prop(JsonElement spec, string name)
        {
            return spec.ValueKind == JsonValueKind.Object && spec.TryGetProperty(name, out JsonElement v) ? v : default;
        }

        private static void Structure(Build b, GameObject go, JsonElement spec)
        {
            b.Specs[go] = spec;
            JsonElement comps = spec.ValueKind == JsonValueKind.Object ? Prop(spec, "components") : spec;
            if (comps.ValueKind == JsonValueKind.String) AddByName(go, comps.GetString());
            if (comps.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement c in comps.EnumerateArray()) AddByName(go, c.GetString());
            }
            if (Prop(spec, "active").ValueKind == JsonValueKind.False) go.m_activeSelf = false;
            JsonElement children = Prop(spec, "children");
            if (children.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in children.EnumerateObject()) Structure(b, NewObject(p.Name, go), p.Value);
            }
            else if (children.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement c in children.EnumerateArray()) Structure(b, NewObject(Prop(c, "name").GetString() ?? "GameObject", go), c);
            }
        }

        private static void AddByName(GameObject go, string typeName)
        {
            Type t = FindType(typeName, typeof(Component), true);
            if (t == null) Debug.LogError("view file: unknown component type " + typeName);
            else if (go.FindComponent(t) == null) go.AddComponent(t);
        }

        /// <summary>Fills the serialized engine-object fields of the object's game scripts not yet filled.</summary>
        private static bool PopulateAll(Build b, GameObject go, int depth)
        {
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || Cloner.IsEngine(c.GetType()) || !b.Populated.Add(c)) continue;
                any = true;
                if (depth <= 3) Populate(b, go, c, depth);
            }
            return any;
        }

        private static void Populate(Build b, GameObject go, Component script, int depth)
        {
            JsonElement arrays = Prop(b.Specs.TryGetValue(go, out JsonElement spec) ? spec : default, "arrays");
            foreach (FieldInfo f in Cloner.SerializedFields(script.GetType()))
            {
                if (Cloner.IsEngine(f.DeclaringType)) continue;
                Type ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (f.GetValue(script) is Object existing && existing) continue;
                    JsonElement named = Prop(Prop(spec, "fields"), f.Name);
                    object v = FieldObject(b, go, named.ValueKind == JsonValueKind.String ? named.GetString() : f.Name, ft, depth);
                    if (v != null) f.SetValue(script, v);
                    continue;
                }
                Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                if (et == null) continue;
                if (!typeof(Object).IsAssignableFrom(et))
                {
                    // As the serializer does, a serialized list or array of plain data is never null.
                    if (f.GetValue(script) == null && (et.IsPrimitive || et == typeof(string) || et.IsDefined(typeof(SerializableAttribute), false)))
                    {
                        f.SetValue(script, ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft));
                    }
                    continue;
                }
                JsonElement a = Prop(arrays, f.Name);
                var names = new List<string>();
                if (a.ValueKind == JsonValueKind.Number) for (int i = 0; i < a.GetInt32(); i++) names.Add(f.Name + i);
                if (a.ValueKind == JsonValueKind.Array) foreach (JsonElement n in a.EnumerateArray()) names.Add(n.GetString());
                Array arr = Array.CreateInstance(et, names.Count);
                for (int i = 0; i < names.Count; i++) arr.SetValue(FieldObject(b, go, names[i], et, depth), i);
                if (ft.IsArray)
                {
                    f.SetValue(script, arr);
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(ft);
                    foreach (object o in arr) list.Add(o);
                    f.SetValue(script, list);
                }
            }
        }

        /// <summary>The object a field of that name and type points at: a blank asset, or a descendant of that
        /// name (made as a direct child when there is none) with the component added.</summary>
        private static object FieldObject(Build b, GameObject go, string name, Type type, int depth)
        {
            Object asset = BlankAsset(type, name);
            if (asset != null || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return asset;
            GameObject child = Descendant(go, name) ?? NewObject(name, go);
            if (!b.Specs.ContainsKey(child)) b.Specs[child] = default;
            object result = child;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component c = child.FindComponent(type);
                if (c == null)
                {
                    Type concrete = Concrete(type);
                    if (concrete == null) return null;
                    c = child.AddComponent(concrete);
                }
                result = c;
            }
            PopulateAll(b, child, depth + 1);
            return result;
        }

        private static Object BlankAsset(Type type, string name)
        {
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(AudioClip)) return new AudioClip(name, 0, 1, 44100);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(100, 100) { name = name };
            return null;
        }

        private static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (typeof(UI.LayoutGroup).IsAssignableFrom(t)) return typeof(UI.VerticalLayoutGroup);
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            return null;
        }

        private static GameObject Descendant(GameObject go, string name)
        {
            var queue = new Queue<Transform>(go.transform.m_children);
            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                if (t.m_gameObject.m_name == name) return t.m_gameObject;
                foreach (Transform c in t.m_children) queue.Enqueue(c);
            }
            return null;
        }

        private static IEnumerable<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<GameObject>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                list.Add(go);
                for (int i = go.transform.m_children.Count - 1; i >= 0; i--) stack.Push(go.transform.m_children[i].m_gameObject);
            }
            return list;
        }

        private static void Apply(Build b, GameObject go, JsonElement spec)
        {
            JsonElement fields = Prop(spec, "fields");
            if (fields.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in fields.EnumerateObject())
                {
                    if (!SetMember(b, go, p.Name, p.Value)) Debug.LogWarning("view file: no member " + p.Name + " on " + go.m_name);
                }
            }
            JsonElement text = Prop(spec, "text");
            if (text.ValueKind == JsonValueKind.String)
            {
                var input = go.Find<UI.InputField>();
                if (input != null) input.text = text.GetString();
                else (go.Find<UI.Text>() ?? go.AddComponent<UI.Text>()).text = text.GetString();
            }
            JsonElement sprite = Prop(spec, "sprite");
            if (sprite.ValueKind == JsonValueKind.String) (go.Find<UI.Image>() ?? go.AddComponent<UI.Image>()).sprite = Sprite.Blank(sprite.GetString());
            JsonElement options = Prop(spec, "options");
            if (options.ValueKind == JsonValueKind.Array)
            {
                var dd = go.Find<UI.Dropdown>() ?? go.AddComponent<UI.Dropdown>();
                var list = new List<string>();
                foreach (JsonElement o in options.EnumerateArray()) list.Add(o.GetString());
                dd.ClearOptions();
                dd.AddOptions(list);
                _ = dd.captionText;
            }
        }

        private static bool SetMember(Build b, GameObject go, string key, JsonElement value)
        {
            bool done = false;
            foreach (Component c in go.m_components.ToArray())
            {
                Type t = c.GetType();
                FieldInfo field = null;
                foreach (FieldInfo f in Cloner.SerializedFields(t))
                {
                    if (f.Name == key && !Cloner.IsEngine(f.DeclaringType)) field = f;
                }
                // Public members that the engine declares, also on a script derived from an engine component.
                FieldInfo publicField = t.GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (field == null && publicField != null && Cloner.IsEngine(publicField.DeclaringType)) field = publicField;
                PropertyInfo prop = field == null ? t.GetProperty(key, BindingFlags.Public | BindingFlags.Instance) : null;
                if (prop != null && !Cloner.IsEngine(prop.DeclaringType)) prop = null;
                Type mt = field?.FieldType ?? (prop != null && prop.CanWrite ? prop.PropertyType : null);
                if (mt == null) continue;
                try
                {
                    object v = Convert(b, value, mt);
                    if (field != null) field.SetValue(c, v);
                    else prop.SetValue(c, v);
                    done = true;
                }
                catch (Exception e)
                {
                    Debug.LogError("view file: " + go.m_name + "." + key + ": " + e.Message);
                    done = true;
                }
            }
            return done;
        }

        private static object Convert(Build b, JsonElement value, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type) && value.ValueKind == JsonValueKind.String)
            {
                string name = value.GetString();
                Object asset = BlankAsset(type, name);
                if (asset != null) return asset;
                GameObject target = b.Root.m_name == name ? b.Root : Descendant(b.Root, name);
                if (target == null) throw new ArgumentException("no object named " + name + " in the prefab");
                if (type == typeof(GameObject)) return target;
                Type concrete = Concrete(type);
                return target.FindComponent(type) ?? (concrete != null ? target.AddComponent(concrete) : null);
            }
            return JsonSerializer.Deserialize(value.GetRawText(), type, s_json);
        }

        /// <summary>A loaded type by full name, or by simple name (engine namespaces first).</summary>
        internal static Type FindType(string name, Type baseType, bool engineFirst)
        {
            string key = baseType.Name + ":" + name;
            lock (s_types)
            {
                if (s_types.TryGetValue(key, out Type cached)) return cached;
                Type found = null;
                if (engineFirst)
                {
                    foreach (string ns in new[] { "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems." })
                    {
                        Type t = typeof(Object).Assembly.GetType(ns + name);
                        if (t != null && baseType.IsAssignableFrom(t))
                        {
                            found = t;
                            break;
                        }
                    }
                }
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (found != null) break;
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t == null || t.IsAbstract || t.IsGenericTypeDefinition || !baseType.IsAssignableFrom(t)) continue;
                        if (t.FullName == name || t.Name == name)
                        {
                            found = t;
                            break;
                        }
                    }
                }
                s_types[key] = found;
                return found;
            }
        }
    }
}
