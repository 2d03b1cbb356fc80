// Stand-in for the Unity engine (UnityEngine): Object (null-on-destroy, Destroy, Instantiate, Find), ScriptableObject, TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }

        // An object never constructed (as a save file's surrogate leaves it) has no id: it is null.
        static bool Alive(Object o) => (object)o != null && !o.destroyed && o.id != 0;
        public static implicit operator bool(Object o) => Alive(o);
        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return !Alive(b);
            if ((object)b == null) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => (o == null || o is Object) && this == (Object)o;
        public override int GetHashCode() => id;
        public override string ToString() => Alive(this) ? name + " (" + GetType().FullName + ")" : "null";

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (Alive(obj) && !Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.sceneHandle = SceneManagement.SceneManager.DontDestroy;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent);

        /// <summary>
        /// sortMode is ignored in this stub, so results come in the order their GameObjects were
        /// created, unlike Unity, which sorts by instance ID when asked for InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.all)
            {
                // With Include, objects whose asset flag is set are returned too in this stub,
                // unlike Unity, whose FindObjectsByType never returns assets.
                if (go.destroyed || (findObjectsInactive == FindObjectsInactive.Exclude && !go.activeInHierarchy)) continue;
                if (go is T g) found.Add(g);
                else found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }

        internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.id = ++nextId; o.destroyed = false; return o; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var s = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Send(s, "Awake");
            Engine.Send(s, "OnEnable");
            return s;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }
        public byte[] bytes => _bytes;
        public string text => Encoding.UTF8.GetString(_bytes);
    }

    // Instantiate: copies the tree, then the serialized fields, with references into the tree remapped.
    static class Cloner
    {
        public static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An original that is not a GameObject or Component gets a shallow memberwise copy
                // in this stub, so reference fields such as lists stay shared with the original,
                // unlike Unity, which copies the serialized data into new objects.
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(srcGo, map);
            foreach (var kv in map.ToList())
                if (kv.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, kv.Value, c.GetType(), map);
                    if (c is Behaviour b) ((Behaviour)kv.Value)._enabled = b._enabled;
                }
            root.name = srcGo.name + "(Clone)";
            if (parent != null) { root.transform._parent = parent; parent.children.Add(root.transform); }
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, false);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._gameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var ch in src.transform.children)
            {
                var cc = CopyTree(ch.gameObject, map);
                cc.transform._parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // Plain objects of stand-in types (such as an FSM and its states) are copied like serializable ones.
        static bool Stub(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Assembly == typeof(Object).Assembly) return true;
            return false;
        }

        static bool Core(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);

        // Stand-in types keep their state in private fields, so all of theirs are copied; game types
        // copy what the engine serializes: public or [SerializeField], not readonly, not [NonSerialized].
        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            var ft = f.FieldType;
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>)) return false;
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static void CopyFields(object src, object dst, Type t, Dictionary<object, object> map)
        {
            for (; t != null && !Core(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Object) return v;
            var t = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map));
                return nl;
            }
            if ((t.IsSerializable || Stub(t)) && !(v is Delegate) && t.Namespace?.StartsWith("System") != true)
            {
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
                map[v] = n;
                CopyFields(v, n, t, map);
                return n;
            }
            return v;
        }
    }
}
