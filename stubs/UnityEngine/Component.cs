// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour. The engine messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy, OnMouse*) are called by the Host by reflection, as Unity does;
// coroutines and Invoke are run by the Host's frame loop.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;
        internal bool _deferred;   // added during a build: Awake/OnEnable wait for the build's end
        public GameObject gameObject => _go;
        public Transform transform => _go?._tr;
        public override string name { get => _go?.name; set { if (_go != null) _go.name = value; } }
        public string tag { get => _go.tag; set => _go.tag = value; }
        public bool CompareTag(string t) => _go.tag == t;

        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();

        /// <summary>Called once right after AddComponent attached it (before any message).</summary>
        internal virtual void OnAdded() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour b) Host.RefreshBehaviour(b); }
        }
        public bool isActiveAndEnabled => _enabled && _go != null && _go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _onEnabled;

        /// <summary>Runs the routine's first step now, the rest in later frames; null when the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine._owner, this)) routine._done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Host._routines.Where(c => ReferenceEquals(c._owner, this) && c._root == routine)) c._done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in Host._routines.Where(c => ReferenceEquals(c._owner, this) && c._method == methodName)) c._done = true; }
        public void StopAllCoroutines() => Host.StopRoutines(this);

        public void Invoke(string methodName, float time) => Host._invokes.Add(new Host.Inv { b = this, method = methodName, at = Time._time + time });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Host._invokes.Add(new Host.Inv { b = this, method = methodName, at = Time._time + time, rate = repeatRate, repeat = true });
        public void CancelInvoke() => Host._invokes.RemoveAll(i => ReferenceEquals(i.b, this));
        public void CancelInvoke(string methodName) => Host._invokes.RemoveAll(i => ReferenceEquals(i.b, this) && i.method == methodName);
        public bool IsInvoking() => Host._invokes.Any(i => ReferenceEquals(i.b, this));
        public bool IsInvoking(string methodName) => Host._invokes.Any(i => ReferenceEquals(i.b, this) && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
