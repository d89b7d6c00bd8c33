// Stand-in for UnityEngine.GameObject: a named object holding components and a transform (always a
// RectTransform here, so UI and world objects share one kind), active flags, tag and layer.
// GetComponent, GetComponentInChildren and Find follow the scene-data rules of SceneData.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _comps = new List<Component>();
        internal Transform _tr;
        internal bool _active = true, _isAsset, _dontDestroy;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _isAsset = Host._assetBuild > 0;
            _tr = new RectTransform { _go = this };
            _comps.Add(_tr);
            if (!_isAsset) Host._live.Add(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }
        /// <summary>Bare object for Instantiate (no transform, not registered).</summary>
        internal GameObject(string name, bool bare) { this.name = name; }

        public Transform transform => _tr;
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => !_destroyed && _active && (_tr._parent == null || _tr._parent._go.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_active == value || _destroyed) return;
            _active = value;
            Host.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Host.AddComponent(this, componentType);

        internal Component Find(Type t) => _comps.FirstOrDefault(c => !c._destroyed && t.IsInstanceOfType(c));

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => SceneData.GetOrAdd(this, type);
        public T[] GetComponents<T>() => _comps.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)SceneData.InChildren(this, typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => SceneData.InChildren(this, type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => SceneData.AllInChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = _tr; t != null; t = t._parent)
                if (t._go.activeInHierarchy && t._go.Find(typeof(T)) is Component c) return (T)(object)c;
            return default;
        }

        /// <summary>The active object with this name (or path "a/b"); made when none exists (SceneData rule 3).</summary>
        public static GameObject Find(string name) => SceneData.FindObject(name);
    }
}
