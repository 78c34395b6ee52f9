// Stand-in for the engine's GameObject (UnityEngine); written from the game's calls, not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keepOnLoad, prefab;
        readonly Transform tr;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform();
            Attach(tr);
            EngineHost.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag and FindGameObjectsWithTag only
        /// compare strings. In Unity, assigning a tag that is not defined in the project's tag list
        /// throws a UnityException.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and reports an error for a
        /// value outside that range.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) { return tagName == t; }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentT) if (!t.owner.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            EngineHost.SyncTree(this);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (c is MonoBehaviour mb) EngineHost.Sync(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T r) return r;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> l = new List<T>();
            foreach (Component c in components) if (c is T r) l.Add(r);
            return l.ToArray();
        }

        List<Component> Collect(Type t, bool down, bool up, bool includeInactive, bool first = false)
        {
            List<Component> l = new List<Component>();
            List<GameObject> gos = new List<GameObject> { this };
            if (down) tr.Descendants(gos);
            if (up) for (Transform p = tr.parentT; p != null; p = p.parentT) gos.Add(p.owner);
            foreach (GameObject go in gos)
            {
                if ((down || up) && !includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (!t.IsInstanceOfType(c)) continue;
                    l.Add(c);
                    if (first) return l;
                }
            }
            return l;
        }
        static T[] Cast<T>(List<Component> l)
        {
            T[] r = new T[l.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)(object)l[i];
            return r;
        }
        static T First<T>(List<Component> l) { return l.Count > 0 ? (T)(object)l[0] : default(T); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return First<T>(Collect(typeof(T), true, false, includeInactive, true)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(Collect(typeof(T), true, false, includeInactive)); }
        public T GetComponentInParent<T>() { return First<T>(Collect(typeof(T), false, true, false, true)); }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool got = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && EngineHost.Has(mb, method))
                {
                    got = true;
                    if (EngineHost.Call(mb, method, value, false) is IEnumerator e) EngineHost.StartRoutine(mb, e);
                }
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }
        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string head = i < 0 ? path : path.Substring(0, i);
                foreach (GameObject go in EngineHost.Scene())
                {
                    if (go.name != head || name[0] == '/' && go.tr.parentT != null) continue;
                    Transform t = i < 0 ? go.tr : go.tr.Find(path.Substring(i + 1));
                    if (t != null && t.owner.activeInHierarchy) return t.owner;
                }
                return null;
            }
            foreach (GameObject go in EngineHost.Scene()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// a UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject go in EngineHost.Scene()) if (go.tagName == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            List<GameObject> gos = new List<GameObject> { this };
            tr.Descendants(gos);
            foreach (GameObject go in gos)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.onState) { mb.onState = false; EngineHost.StopRoutines(mb, r => true); EngineHost.Send(mb, "OnDisable"); }
            foreach (GameObject go in gos)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) EngineHost.SendDestroyMessages(mb);
            if (tr.parentT != null) tr.parentT.children.Remove(tr);
            tr.parentT = null;
            foreach (GameObject go in gos)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                EngineHost.Unregister(go);
            }
        }
    }
}
