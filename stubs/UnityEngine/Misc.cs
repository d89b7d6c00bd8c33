// Stand-ins for small Unity pieces: Android JNI access (AndroidJavaClass/AndroidJavaObject: calls are recorded
// and answer default values, there is no Java VM), UnityEngine.Assertions.Assert, and StandIn.NextFrame, the
// stand-in's own helper that runs a callback at the end of the next frame (Host.Tick), for SDK answers that
// arrive later in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every JNI call made, as "Class.member" (stand-in record; cleared by Host.Reset).</summary>
        public static readonly List<string> Calls = new List<string>();
        static AndroidJavaObject() { Host.OnReset += Calls.Clear; }

        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Calls.Add(className + ".<init>"); }
        public T Call<T>(string methodName, params object[] args) { Calls.Add(className + "." + methodName); return default; }
        public void Call(string methodName, params object[] args) => Calls.Add(className + "." + methodName);
        public T GetStatic<T>(string fieldName)
        {
            Calls.Add(className + "." + fieldName);
            return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class StandIn
    {
        static readonly List<Action> _next = new List<Action>();
        static StandIn()
        {
            Host.Tick += dt => { var due = _next.ToArray(); _next.Clear(); foreach (var a in due) a(); };
            Host.OnReset += _next.Clear;
        }
        /// <summary>Runs action when the current frame ends (Host.Tick), or the next one if called from there.</summary>
        public static void NextFrame(Action action) => _next.Add(action);
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception { public AssertionException(string message) : base(message) { } }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) throw new AssertionException(message ?? "Assertion failure. Value was False"); }
    }
}
