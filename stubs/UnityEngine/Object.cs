// Stand-in for the Unity engine (part: Object): identity, Unity-null semantics, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        [NonSerialized] internal int m_id = Interlocked.Increment(ref s_nextId);
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal string m_name = "";

        public string name
        {
            get { return this is Component c ? (c.m_gameObject != null ? c.m_gameObject.m_name : "") : m_name; }
            set
            {
                if (this is Component c && c.m_gameObject != null) c.m_gameObject.m_name = value ?? "";
                else m_name = value ?? "";
            }
        }

        public int GetInstanceID() { return m_id; }
        public override int GetHashCode() { return m_id; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_destroyed); }
        public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent); }
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Runtime.PendingDestroys.Add(obj);
        }


        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Runtime.AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (typeof(T) == typeof(GameObject)) return go as T;
                foreach (Component c in go.m_components)
                {
                    if (c is T t && !(c is Behaviour b && !b.enabled)) return t;
                }
            }
            return null;
        }

        /// <summary>Copy of a non-hierarchy object (sprite, texture, clip) for Instantiate.</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_id = Interlocked.Increment(ref s_nextId);
            copy.m_name = m_name + "(Clone)";
            return copy;
        }
    }

    /// <summary>Deep copy of a hierarchy, as Unity's serializer does it for Instantiate.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_gameObject;
            if (srcGo == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcGo, null, map);
            root.m_name = srcGo.m_name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component sc) CopyFields(sc, pair.Value, map, 0);
            }
            if (parent != null)
            {
                root.transform.AttachTo(parent);
            }
            else
            {
                root.SetInScene(true);
                Runtime.SceneRoots.Add(root);
            }
            root.UpdateActiveState();
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_name, false, src.transform is RectTransform);
            go.m_activeSelf = src.m_activeSelf;
            go.m_placeholder = src.m_placeholder;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null)
            {
                go.transform.m_parent = parent.transform;
                parent.transform.m_children.Add(go.transform);
            }
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                go.m_components.Add(nc);
                if (nc is AudioSource a) Audio.Sources.Add(a);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.m_children) CloneTree(child.m_gameObject, go, map);
            return go;
        }

        private static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>Fields copied by Instantiate: every field of engine types except [NonSerialized];
        /// of game types the public and [SerializeField] ones, as Unity serializes them.</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out List<FieldInfo> list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (IsEngine(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
                            list.Add(f);
                    }
                }
                s_fields[type] = list;
                return list;
            }
        }

        internal static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (IsEngine(t)) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
            // Unity's Instantiate copies a serialized UnityEvent together with the listeners set
            // up in the Inspector; this stub puts a new empty event of the same type on the clone,
            // so the clone has no persistent listeners.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t, true);
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType && IsEngine(t)) return v;
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType)
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) copy = ctor.Invoke(null);
            }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
