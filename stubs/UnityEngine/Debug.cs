// Stands in for the Unity engine: Debug (log lines go to Engine.log).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception e) { Write("Exception: " + e); }

        static void Write(string line)
        {
            Action<string> sink = Engine.log;
            if (sink != null) sink(line);
        }
    }
}
