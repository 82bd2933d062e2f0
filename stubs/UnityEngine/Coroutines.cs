// Stand-in for the engine's coroutine scheduler and its yield instructions (WaitForSeconds, WaitUntil, Coroutine...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the instructions a coroutine may yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes after the given game time (scaled by Time.timeScale).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        /// <summary>
        /// Coroutines.Start runs a routine at once up to its first yield. Engine.Frame then calls
        /// Resume in its Fixed, Normal and EndOfFrame phases, and Ready matches each wait to its
        /// phase. A yielded IEnumerator, CustomYieldInstruction included, is pushed on the same
        /// Coroutine's stack and run inline. A custom instruction that keeps waiting therefore
        /// leaves a null wait and is polled again the next frame.
        /// </summary>
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes at the end of the frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Resumes after the next FixedUpdate.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield instruction that keeps the coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>Resumes after the given unscaled time.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double waitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                {
                    waitUntil = Time.realtime + waitTime;
                }
                if (Time.realtime + 1e-6 >= waitUntil)
                {
                    waitUntil = -1;
                    return false;
                }
                return true;
            }
        }
    }

    /// <summary>Resumes once the predicate is true.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    /// <summary>Resumes once the predicate is false.</summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int waitFrame;
        internal double resumeAt;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    /// <summary>The scheduler of coroutines; driven by Engine.Frame.</summary>
    internal static class Coroutines
    {
        internal enum Phase
        {
            Normal,
            Fixed,
            EndOfFrame
        }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.done = true;
            }
            running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.destroyed || owner.gameObjectField.isAsset || !owner.gameObjectField.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine until its next wait (nested enumerators run inline).</summary>
        static void Step(Coroutine co)
        {
            co.waitingFor = null;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    // as in the engine, a coroutine that waits on this one goes on at once, in the same pass
                    foreach (Coroutine waiter in running.ToArray())
                    {
                        if (!waiter.done && waiter.waitingFor == (object)co)
                        {
                            Step(waiter);
                        }
                    }
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    co.resumeAt = Time.timeD + w.seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            running.Remove(co);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.waitingFor;
            switch (phase)
            {
                case Phase.Fixed:
                    // The Fixed phase runs once per Engine.Frame, so a WaitForFixedUpdate loop
                    // resumes exactly once a frame, while Unity may run zero or several fixed
                    // steps in one frame.
                    return w is WaitForFixedUpdate;
                case Phase.EndOfFrame:
                    return w is WaitForEndOfFrame;
            }
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame || co.waitFrame >= Time.frameCount)
            {
                return false;
            }
            switch (w)
            {
                case WaitForSeconds _:
                    return Time.timeD + 1e-6 >= co.resumeAt;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Resumes, once each, the coroutines whose wait is over in this phase of the frame.</summary>
        internal static void Resume(Phase phase)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.done && Ready(co, phase))
                {
                    Step(co);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.owner == (object)owner && co.routine == routine)
                {
                    Finish(co);
                }
            }
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null && !co.done)
            {
                Finish(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    Finish(co);
                }
            }
        }
    }
}
