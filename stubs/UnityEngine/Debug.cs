// Stand-in for UnityEngine.Debug: each line goes to Host.Logs (warnings, errors and exceptions prefixed
// "Warning: ", "Error: ", "Exception: "), to the console when Host.EchoLogs, and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is false in a release player build.
        /// </summary>
        public static bool isDebugBuild => true;

        static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message is null ? "Null" : message.ToString();
            string line = type switch
            {
                LogType.Warning => "Warning: ", LogType.Error or LogType.Assert => "Error: ",
                LogType.Exception => "Exception: ", _ => ""
            } + text;
            Host.Logs.Add(line);
            if (Host.EchoLogs) Console.WriteLine(type == LogType.Exception ? line + "\n" + stackTrace : line);
            Application.RaiseLog(text, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context overloads here and below ignore the object; in Unity it ties the console
        /// entry to that object so the Editor can highlight it.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>The developer console is not drawn; nothing to clear.</summary>
        public static void ClearDeveloperConsole() { }
    }
}
