// Stand-in for Unity's UnityEngine.MonoBehaviour: the base of scripts. The engine loop (EngineLoop.cs) finds and
// calls their Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy; this class offers coroutines
// and Invoke by method name.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Life-cycle state, kept by the engine loop.
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;
        internal int m_Order;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f)
                throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Invoker.Add(this, methodName, time, repeatRate);
        }
        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);
    }
}
