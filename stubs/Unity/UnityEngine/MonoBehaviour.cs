// Stand-in for UnityEngine's MonoBehaviour (Unity engine): coroutines and Invoke; the magic methods are run by Engine.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        // Runs the routine at once up to its first yield, then from the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new System.ArgumentNullException(nameof(routine));
            }
            if (destroyed || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        // Calls the named parameterless method of this behaviour after the delay (seconds of Time.time).
        public void Invoke(string methodName, float time)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.invokes.Add(new Engine.PendingInvoke { target = this, method = method, due = Time.time + time });
        }
    }
}
