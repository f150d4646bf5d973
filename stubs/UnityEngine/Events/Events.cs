// Stand-in for the Unity engine's events (UnityEngine.Events): plain working form; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A list of listeners called in the order they were added.</summary>
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}
