// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System.Collections;

namespace UnityEngine
{
    // Scripts derive from this. The host side (EngineHost) calls Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate,
    // OnGUI, OnDisable and OnDestroy by name, private ones too.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = EngineHost.CallMethod(this, methodName) as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineHost.AddCoroutine(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) { Debug.LogError("StopCoroutine: the coroutine is null"); return; }
            if (routine.owner == this) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineHost.CoroutinesOf(this)) if (c.root == routine) c.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.CoroutinesOf(this)) if (c.methodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.CoroutinesOf(this)) c.Stop();
        }

        // Calls the named method (any visibility, no arguments) after time seconds of scaled time.
        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time); }

        public void CancelInvoke() { EngineHost.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { EngineHost.CancelInvokes(this, methodName); }

        public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }

        internal override void EnabledChanged()
        {
            if (gameObject == null || !awoken || !gameObject.activeInHierarchy || gameObject.IsAsset) return;
            EngineHost.CallMethod(this, enabled ? "OnEnable" : "OnDisable");
        }

        internal override void ResetForCopy()
        {
            base.ResetForCopy();
            awoken = false;
            started = false;
        }
    }
}
