// Stand-in for UnityEngine.MonoBehaviour: the base of scripts, with its lifecycle state and its coroutines.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base class of the game's scripts; the engine sends it the messages (Awake, Start, Update...).</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }
}
