// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent with listeners added in code, and
// persistent listeners (the calls a scene's Inspector wires) that Instantiate points at the copy's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// One Inspector-wired call: a public method of a scene object, with a fixed argument or the event's own.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;

        public string methodName;

        public string argument;

        private PersistentCall()
        {
        }

        internal PersistentCall(Object target, string methodName, string argument)
        {
            this.target = target;
            this.methodName = methodName;
            this.argument = argument;
        }

        internal void Invoke(object eventArg)
        {
            if (this.target == null)
            {
                return;
            }

            MethodInfo method = this.target.GetType().GetMethods().First(m => m.Name == this.methodName && m.GetParameters().Length <= 1);
            object[] args = method.GetParameters().Select(p => this.argument != null ? Convert(this.argument, p.ParameterType) : eventArg).ToArray();
            method.Invoke(this.target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>
        /// Turns a typed argument into the parameter's type, as the Inspector's argument field does.
        /// </summary>
        internal static object Convert(string value, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        protected readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>
        /// Wires a public method of a scene object as the Inspector does; argument null passes the event's own.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            this.persistentCalls.Add(new PersistentCall(target, methodName, argument));
        }

        public void RemoveAllListeners()
        {
            this.listeners.Clear();
        }

        protected void InvokePersistent(object arg)
        {
            foreach (PersistentCall call in this.persistentCalls.ToList())
            {
                call.Invoke(arg);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            this.listeners.Remove(call);
        }

        public void Invoke()
        {
            this.InvokePersistent(null);
            foreach (UnityAction listener in this.listeners.ToList())
            {
                listener();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            this.listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            this.listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            this.InvokePersistent(arg0);
            foreach (UnityAction<T0> listener in this.listeners.ToList())
            {
                listener(arg0);
            }
        }
    }
}
