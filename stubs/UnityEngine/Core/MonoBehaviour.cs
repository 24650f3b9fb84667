// Stand-in for the Unity engine (UnityEngine core): script behaviours and their coroutines.
using System;
using System.Collections;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }
        /// <summary>
        /// There is no StopCoroutine(string) overload here, unlike Unity, so a coroutine started by
        /// name stops only through its Coroutine or StopAllCoroutines.
        /// </summary>
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Lifecycle.Find(GetType(), methodName, 0).Invoke(this, null));
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines.Where(c => ReferenceEquals(c.owner, this) && c.root == routine).ToArray()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines.Where(c => ReferenceEquals(c.owner, this)).ToArray()) c.Stop(); }
    }
}
