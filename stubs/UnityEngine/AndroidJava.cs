// Stands in for the Unity engine: the Android Java bridge, here the billing stand-in (answers unpaid).
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Name of the GameObject that gets the pay answers (as UnitySendMessage does).</summary>
        public static string messageTarget = "Game";
        /// <summary>Only a test sets this: PayWithProductID then answers paid.</summary>
        public static bool paysForTests;

        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            // Only currentActivity gives an object here. Any other static field is logged and
            // gives the default value, while Unity reads the Java field.
            if (typeof(T) == typeof(AndroidJavaObject) && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("activity");
            Debug.Log("AndroidJava: GetStatic " + className + "." + fieldName);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            // Runs the runnable at once on the calling thread, while Unity hands it to the Android
            // UI thread.
            if (className == "activity" && methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable)
            {
                ((AndroidJavaRunnable)args[0])();
                return;
            }
            if (className == "activity" && methodName == "PayWithProductID")
            {
                string alias = args.Length > 0 ? Convert.ToString(args[0]) : "";
                string answer = paysForTests ? "OnUniPaySuccess" : "OnUniPayFailed";
                Debug.Log("AndroidJava: PayWithProductID " + alias + " -> " + answer);
                GameObject target = GameObject.Find(messageTarget);
                if (target == null) Debug.LogWarning("AndroidJava: no GameObject named " + messageTarget + " for " + answer);
                else target.SendMessage(answer, alias);
                return;
            }
            if (className == "activity" && methodName == "ShowMoreGames") return;
            if (className == "activity" && methodName == "QuitApp") { Application.Quit(); return; }
            Debug.Log("AndroidJava: Call " + className + "." + methodName);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
