// Stands in for the Unity engine: coroutine objects and yield instructions (the scheduler is in Engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitOn;          // Coroutine, AsyncOperation or WWW being waited for
        internal int resumeFrame;
        internal double resumeTime;
        internal List<Coroutine> waiters;
    }
}
