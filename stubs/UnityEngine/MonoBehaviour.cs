// Stand-in for UnityEngine's MonoBehaviour, ScriptableObject, coroutines and yield instructions (Unity engine): run by EngineLoop's frames.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return EngineScene.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = EngineScene.FindMethod(GetType(), methodName, value != null ? 1 : -1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
            IEnumerator routine = method.Invoke(this, args) as IEnumerator;
            if (routine == null)
            {
                return null;
            }
            return EngineScene.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineScene.StopCoroutines(this, c => ReferenceEquals(c.m_Routine, routine));
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineScene.StopCoroutines(this, c => ReferenceEquals(c, routine));
        }

        public void StopCoroutine(string methodName)
        {
            EngineScene.StopCoroutines(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineScene.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            EngineScene.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineScene.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineScene.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineScene.CancelInvokes(this, methodName);
        }

        public bool IsInvoking()
        {
            return EngineScene.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineScene.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineScene.Call(so, "Awake");
            EngineScene.Call(so, "OnEnable");
            return so;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal bool m_Nested;
        internal int m_WaitKind;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal Coroutine m_WaitingOn;
        internal Coroutine m_Waiter;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double m_WaitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0)
                {
                    m_WaitUntil = Time.s_Realtime + waitTime;
                }
                if (Time.s_Realtime < m_WaitUntil)
                {
                    return true;
                }
                m_WaitUntil = -1;
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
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
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub, unlike Unity, where isDone stays false until the operation has
        /// finished.
        /// </summary>
        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            // Fixed at 1 in this stub, while Unity reports a value rising toward 1 as the
            // operation runs.
            get { return 1f; }
        }

        /// <summary>
        /// Only stored in this stub; in Unity, setting it to false holds a scene load at progress
        /// 0.9 until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }
    }
}
