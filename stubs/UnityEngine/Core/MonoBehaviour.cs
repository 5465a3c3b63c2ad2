// Stand-in for UnityEngine's MonoBehaviour (engine not available here): coroutines, Invoke, print.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindCoroutineMethod(GetType(), methodName, value != null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null,
                    m.GetParameters().Length == 0 ? null : new object[] { value }, null);
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
                return null;
            }
            if (routine == null)
            {
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.StopByRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.StopByName(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        /// <summary>
        /// Unity's MonoBehaviour also has InvokeRepeating, CancelInvoke and IsInvoking; this stub
        /// offers Invoke alone, so a pending call can't be cancelled through MonoBehaviour here.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time, -1f);
        }
    }
}
