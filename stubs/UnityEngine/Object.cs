// Stand-in for the engine's Object (UnityEngine); written from the game's calls, not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return id; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        internal virtual void DestroyNow() { destroyed = true; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj != null) EngineHost.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// Unity honours this only for a root GameObject or a component on one, and warns
        /// otherwise. This stub sets keepOnLoad on any GameObject, child or root, with no root
        /// check and no warning.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.FindLive(type)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> r = new List<T>();
            foreach (Object o in EngineHost.FindLive(typeof(T))) r.Add((T)o);
            return r.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, position, rotation);
        }

        static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)Cloner.New(original.GetType());
                new Cloner().CopyFields(original, copy, original.GetType());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Cloner c = new Cloner();
            EngineHost.suspend++;
            GameObject root;
            try
            {
                root = c.CopyTree(src, null);
                c.FillFields();
                root.name = src.name + "(Clone)";
                if (pos.HasValue) root.transform.position = pos.Value;
                if (rot.HasValue) root.transform.rotation = rot.Value;
            }
            finally { EngineHost.suspend--; }
            EngineHost.AfterBuild();
            return original is GameObject ? root : (Object)c.map[original];
        }

        // Deep copy of a hierarchy the way the engine serializes it: references into the copied tree are remapped.
        sealed class Cloner
        {
            internal readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            readonly List<Component> originals = new List<Component>();
            static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
            static readonly Assembly core = typeof(Object).Assembly;

            internal GameObject CopyTree(GameObject src, Transform parent)
            {
                GameObject go = new GameObject(src.name);
                map[src] = go;
                go.activeSelfFlag = src.activeSelfFlag;
                go.tag = src.tag;
                go.layer = src.layer;
                Transform st = src.transform, t = go.transform;
                map[st] = t;
                if (parent != null) t.SetParent(parent, false);
                t.localPosition = st.localPosition;
                t.localRotation = st.localRotation;
                t.localScale = st.localScale;
                foreach (Component sc in src.components)
                {
                    if (sc is Transform) continue;
                    Component cc = (Component)New(sc.GetType());
                    map[sc] = cc;
                    originals.Add(sc);
                    if (sc is Behaviour sb) ((Behaviour)cc).enabledFlag = sb.enabledFlag;
                    go.Attach(cc);
                }
                foreach (Transform ch in st.children.ToArray()) CopyTree(ch.gameObject, t);
                return go;
            }

            internal void FillFields()
            {
                foreach (Component sc in originals) CopyFields(sc, map[sc], sc.GetType());
            }

            static FieldInfo[] Fields(Type t)
            {
                if (fieldCache.TryGetValue(t, out FieldInfo[] f)) return f;
                List<FieldInfo> l = new List<FieldInfo>();
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                {
                    if (b == typeof(Object) || b == typeof(Component) || b == typeof(Behaviour) || b == typeof(MonoBehaviour)) break;
                    foreach (FieldInfo fi in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (fi.IsNotSerialized) continue;
                        // Game scripts: the engine copies what it serializes (public or [SerializeField]); engine parts copy all.
                        if (b.Assembly != core && !fi.IsPublic && !HasAttr(fi, "SerializeField")) continue;
                        // Unity's serializer also skips readonly fields, but this loop does not
                        // test IsInitOnly. A public readonly field of a game script is copied
                        // here, whereas in Unity the clone would keep its own initialised value.
                        l.Add(fi);
                    }
                }
                return fieldCache[t] = l.ToArray();
            }

            static bool HasAttr(FieldInfo fi, string n)
            {
                foreach (object a in fi.GetCustomAttributes(true)) if (a.GetType().Name == n || a.GetType().Name == n + "Attribute") return true;
                return false;
            }

            internal void CopyFields(object src, object dst, Type t)
            {
                foreach (FieldInfo fi in Fields(t))
                {
                    object v = fi.GetValue(src), nv;
                    if (Convert(v, fi.DeclaringType.Assembly == core, out nv)) fi.SetValue(dst, nv);
                }
            }

            static bool ByValue(Type t)
            {
                if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
                for (Type b = t; b != null && b.Assembly != typeof(object).Assembly; b = b.BaseType)
                    if (b.IsDefined(typeof(SerializableAttribute), false)) return true;
                return false;
            }

            internal static object New(Type t)
            {
                return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }

            // Returns false when the engine would not serialize the value (the copy keeps its own initial value).
            bool Convert(object v, bool engineField, out object nv)
            {
                nv = v;
                // A null field stays null here and a struct is reused as it is. Unity instead
                // fills a null field of a [Serializable] class, array or list with a new default
                // or empty instance, and remaps object references held inside serialized structs.
                if (v == null || v is string || v.GetType().IsValueType) return true;
                if (v is Object o)
                {
                    if (map.TryGetValue(o, out object m)) nv = m;
                    return true;
                }
                // The map remembers each converted object, so two fields that point at one
                // [Serializable] object, list or array share a single copy in the clone. Unity's
                // serializer, without SerializeReference, gives each field its own copy.
                if (map.TryGetValue(v, out object done)) { nv = done; return true; }
                Type t = v.GetType();
                if (v is Array arr && arr.Rank == 1)
                {
                    Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                    map[v] = na;
                    for (int i = 0; i < arr.Length; i++) { Convert(arr.GetValue(i), engineField, out object e); na.SetValue(e, i); }
                    nv = na;
                    return true;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList nl = (IList)Activator.CreateInstance(t);
                    map[v] = nl;
                    foreach (object e in (IList)v) { Convert(e, engineField, out object ne); nl.Add(ne); }
                    nv = nl;
                    return true;
                }
                if (ByValue(t))
                {
                    object copy = New(t);
                    map[v] = copy;
                    CopyFields(v, copy, t);
                    nv = copy;
                    return true;
                }
                return engineField;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            // Unity's CreateInstance also calls the new object's Awake and OnEnable; this stub
            // only runs the constructor.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
