// Stand-in for Unity's serialized scene and prefab data. The project has no scene or prefab files, so these
// three generic rules stand for what they would hold:
// (1) Whenever a component is added (so while the host builds a scene or prefab too, before Awake), each
//     serialized field (public or [SerializeField], instance, not [NonSerialized], not
//     readonly) of type GameObject or of a Component type that is still null is filled: a GameObject field gets a
//     new blank child named after the field; a component field gets the existing instance when the field's type
//     is a MonoBehaviour that keeps a static reference to its one instance (a controller such as MapController)
//     and the scene (or the prefab being built) already holds one, otherwise a new child named after the field holding a new component of that type. Arrays and lists are left as they are (the start sets
//     them). Filling nests at most 6 levels deep and never makes a type inside its own filling.
// (2) GetComponent<T>() adds T when the object lacks it (concrete component types only; an interface or
//     abstract type gives null); GetComponentInChildren<T>() likewise adds T to the object itself.
// (3) Transform.Find(name) and GameObject.Find(name) make a blank child / root object with that name when none
//     exists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneData
    {
        const int MaxDepth = 6;
        static int _depth;
        static readonly HashSet<Type> _path = new HashSet<Type>();
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type t)
        {
            if (_fields.TryGetValue(t, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType)
                foreach (var fi in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!fi.IsInitOnly && !fi.IsDefined(typeof(NonSerializedAttribute)) && (fi.IsPublic || fi.IsDefined(typeof(SerializeField)))
                        && (fi.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fi.FieldType)))
                        list.Add(fi);
            return _fields[t] = list.ToArray();
        }

        internal static bool Addable(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
            && !t.ContainsGenericParameters && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);

        /// <summary>Rule 1 for one component.</summary>
        internal static void Fill(Component c)
        {
            if (!(c is MonoBehaviour) || _depth >= MaxDepth || !Object.Alive(c)) return;
            var t = c.GetType();
            bool added = _path.Add(t);
            _depth++;
            try
            {
                foreach (var f in Fields(t))
                {
                    if (f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(GameObject)) { f.SetValue(c, Host.MakeChild(c.transform, f.Name)); continue; }
                    if (Singleton(ft) && Existing(ft, c) is Component e) { f.SetValue(c, e); continue; }
                    if (!Addable(ft) || _path.Contains(ft)) continue;
                    var child = Host.MakeChild(c.transform, f.Name);
                    f.SetValue(c, typeof(Transform).IsAssignableFrom(ft) ? child.transform : child.AddComponent(ft));
                }
            }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { _depth--; if (added) _path.Remove(t); }
        }

        /// <summary>A MonoBehaviour that keeps a static reference to its one instance (Inst), as the game's controllers do.</summary>
        static bool Singleton(Type t) => typeof(MonoBehaviour).IsAssignableFrom(t)
            && t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == t);

        /// <summary>The instance of t in the prefab being built (when c is in one), else in the live scene.</summary>
        static Component Existing(Type t, Component c)
        {
            if (c.gameObject._isAsset && AllInChildren(c.transform.root.gameObject, t, true).FirstOrDefault() is Component p) return p;
            return Host.LiveOfType(t, true).Cast<Component>().FirstOrDefault();
        }

        /// <summary>Rule 2: the component of type t, added when missing.</summary>
        internal static Component GetOrAdd(GameObject go, Type t)
        {
            var c = go.Find(t);
            if (c != null || !Object.Alive(go) || !Addable(t)) return c;
            return go.AddComponent(t);
        }

        static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var k in go._tr._kids.ToArray())
                foreach (var g in Walk(k._go, includeInactive)) yield return g;
        }

        internal static IEnumerable<Component> AllInChildren(GameObject go, Type t, bool includeInactive) =>
            Walk(go, includeInactive).SelectMany(g => g._comps.Where(c => !c._destroyed && t.IsInstanceOfType(c)));

        internal static Component InChildren(GameObject go, Type t, bool includeInactive) =>
            AllInChildren(go, t, includeInactive).FirstOrDefault() ?? GetOrAdd(go, t);

        /// <summary>Rule 3 for Transform.Find.</summary>
        internal static Transform FindChild(Transform tr, string path)
        {
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                tr = tr._kids.FirstOrDefault(k => !k._destroyed && k._go.name == part) ?? Host.MakeChild(tr, part).transform;
            }
            return tr;
        }

        /// <summary>Rule 3 for GameObject.Find: an active object by name ("/a/b" from a root, "a/b" from any "a").</summary>
        internal static GameObject FindObject(string name)
        {
            bool fromRoot = name.StartsWith("/");
            var parts = name.Trim('/').Split(new[] { '/' }, 2);
            var go = Host._live.FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy && (!fromRoot || g._tr._parent == null))
                ?? new GameObject(parts[0]);
            return parts.Length > 1 ? FindChild(go.transform, parts[1]).gameObject : go;
        }
    }
}
