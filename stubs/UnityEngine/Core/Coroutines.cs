// Stand-in for Unity's coroutine types: Coroutine and the yield instructions the frame loop understands.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private int resumeFrame;

        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.Owner = owner;
            this.Routine = routine;
            this.MethodName = methodName;
            this.Stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }

        internal IEnumerator Routine { get; }

        internal string MethodName { get; }

        internal Stack<IEnumerator> Stack { get; } = new Stack<IEnumerator>();

        internal bool Done { get; set; }

        internal object Waiting { get; set; }

        internal void Wait(object instruction)
        {
            this.Waiting = instruction ?? this;
            this.resumeFrame = Time.frameCount + 1;
            if (instruction is WaitForSeconds w)
            {
                this.resumeTime = Time.time + w.Seconds;
            }
        }

        internal bool Ready()
        {
            switch (this.Waiting)
            {
                case null:
                    return true;
                case Coroutine c when c == this:
                    return Time.frameCount >= this.resumeFrame;
                case Coroutine other:
                    return other.Done;
                case WaitForSeconds _:
                    return Time.time >= this.resumeTime;
                case AsyncOperation op:
                    return op.isDone;
                case WaitForEndOfFrame _:
                    return false;
                default:
                    return Time.frameCount >= this.resumeFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds)
        {
            this.Seconds = seconds;
        }

        internal float Seconds { get; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }

        /// <summary>
        /// Only 0 or 1 here, while Unity's AsyncOperation reports fractions in between as the work
        /// advances.
        /// </summary>
        public virtual float progress
        {
            get { return this.isDone ? 1f : 0f; }
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return this.keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            this.until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < this.until; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !this.predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return this.predicate(); }
        }
    }
}
