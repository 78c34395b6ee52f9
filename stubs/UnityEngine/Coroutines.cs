// Stand-in for the engine's coroutine types (UnityEngine): YieldInstruction, WaitFor..., Coroutine, AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// These types only carry data that the host's coroutine loop reads; AsyncOperation gives
    /// isDone alone, without the engine's progress.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int tick;
        internal bool done;
        internal Coroutine waiter;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool finished;
        internal int level;
        public bool isDone { get { return finished; } }
    }
}
