// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Invoke calls the listeners in the order they were added; a listener that throws is logged and the
// rest still run. Instantiate copies an event with the listeners it has at that moment.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) Listeners.Add(d); }
        protected void Remove(Delegate d) => Listeners.Remove(d);
        public void RemoveAllListeners() => Listeners.Clear();
        List<Delegate> Listeners => listeners ??= new List<Delegate>();

        protected void Call<T>(Action<T> invoke) where T : Delegate
        {
            foreach (Delegate d in Listeners.ToArray())
            {
                try { invoke((T)d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Call<UnityAction>(a => a());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Call<UnityAction<T0>>(a => a(arg0));
    }
}
