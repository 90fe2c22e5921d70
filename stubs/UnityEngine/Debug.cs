// Stand-in for Unity's API: Debug prints to standard output (Log, LogWarning) and standard error (LogError, LogException),
// so a run can be read; drawing calls do nothing. Not the engine.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message)
        {
            Host.ErrorCount++;
            Console.Error.WriteLine("Error: " + (message ?? "Null"));
        }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Host.ErrorCount++;
            Console.Error.WriteLine("Exception: " + exception);
        }

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
