// Stand-in of the Unity engine: what a coroutine can yield (waits, AsyncOperation, Coroutine). The coroutine runner is in Engine.cs. Plain replacement so the game's code runs here.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> onCompleted;

        public virtual bool isDone { get { return done; } }
        public float progress { get; protected internal set; }
        /// <summary>
        /// This stub only stores allowSceneActivation. In Unity, setting it to false holds a scene
        /// load at 0.9 progress until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }

        // Marks the operation done and raises completed.
        protected internal void Complete()
        {
            if (done) return;
            done = true;
            progress = 1f;
            onCompleted?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waitFor;      // what the routine yielded last
        internal float waitUntil;     // for WaitForSeconds
        internal bool done;
        internal int lastFrame;

        internal bool Runs(IEnumerator r) { return ReferenceEquals(routine, r); }
    }
}
