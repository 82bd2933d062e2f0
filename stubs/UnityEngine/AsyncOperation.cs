// Stand-in for UnityEngine.AsyncOperation: an operation that finishes later; coroutines that yield it wait for isDone.
// E2: UnityWebRequestAsyncOperation derives from this; call Complete() (internal) on the main thread when the request is done.
using System;

namespace UnityEngine
{
    /// <summary>A background operation (scene load, unload, web request); isDone turns true when it has finished.</summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> completedHandlers;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised when the operation finishes; a handler added after that is called at once, as in the engine.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove => completedHandlers -= value;
        }

        /// <summary>Marks the operation done (progress 1) and raises completed.</summary>
        internal void Complete()
        {
            if (isDone)
            {
                return;
            }
            progress = 1f;
            isDone = true;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            handlers?.Invoke(this);
        }
    }
}
