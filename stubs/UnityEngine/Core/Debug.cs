// Stand-in of Unity's Debug (part of the Unity engine stand-in): messages go to standard error, as a player log.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();
        static void Write(string s) { lock (gate) Console.Error.WriteLine(s); }

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => Write(exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
    }
}
