// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the component side of the object model,
// with enabling and coroutines run by the stand-in's frame loop (Runtime).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;

        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return this.gameObject.transform; }
        }

        public string tag
        {
            get { return this.gameObject.tag; }
            set { this.gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return this.gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return this.gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return this.gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return this.gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return this.gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return this.gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            this.gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            this.gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return this.isEnabled; }
            set
            {
                if (this.isEnabled == value)
                {
                    return;
                }

                this.isEnabled = value;
                if (this.awoken && this.gameObject.activeInHierarchy && this.gameObject.liveness == Runtime.Liveness.Live)
                {
                    Runtime.Invoke(this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return this.isEnabled && this.gameObject != null && this.gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return this.StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Runtime.FindMethod(this.GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }

            return this.StartCoroutine((IEnumerator)method.Invoke(this, null), methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!this.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
                return null;
            }

            return Runtime.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Runtime.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Runtime.StopCoroutines(this, c => c.Routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Runtime.StopCoroutines(this, c => c.MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Runtime.StopCoroutines(this, c => true);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
