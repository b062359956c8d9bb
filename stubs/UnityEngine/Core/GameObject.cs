// Stand-in for Unity's GameObject: a named, activatable holder of components with a RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        private bool active = true;

        internal Runtime.Liveness liveness;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Runtime.NewObjectLiveness)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                this.AddComponent(type);
            }
        }

        internal GameObject(string name, Runtime.Liveness liveness)
        {
            this.name = name;
            this.liveness = liveness;
            // Every object made here gets a RectTransform as its transform, unlike Unity, where a
            // new GameObject gets a plain Transform and only UI objects carry a RectTransform.
            this.transform = (Transform)this.AddComponentInternal(typeof(RectTransform));
            Runtime.Register(this);
        }

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        internal IReadOnlyList<Component> Components
        {
            get { return this.components; }
        }

        public bool activeSelf
        {
            get { return this.active; }
        }

        public bool activeInHierarchy
        {
            get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (this.active == value)
            {
                return;
            }

            bool was = this.activeInHierarchy;
            this.active = value;
            Runtime.HierarchyActivationChanged(this, was);
        }

        internal void SetActiveSilently(bool value)
        {
            this.active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = this.AddComponentInternal(componentType);
            if (this.liveness == Runtime.Liveness.Live && this.activeInHierarchy)
            {
                Runtime.WakeComponent(component);
            }

            return component;
        }

        internal Component AddComponentInternal(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type type in new[] { required.m_Type0, required.m_Type1 })
                {
                    if (type != null && this.GetComponent(type) == null)
                    {
                        this.AddComponentInternal(type);
                    }
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            this.components.Add(component);
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            this.components.Remove(component);
        }

        public T GetComponent<T>()
        {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return this.components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return this.components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return this.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return this.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return this.SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().ToArray();
        }

        /// <summary>
        /// This stub walks every parent whether it is active or not, unlike Unity, whose
        /// GetComponentInParent without includeInactive skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default(T);
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in this.transform)
            {
                foreach (GameObject g in child.gameObject.SelfAndDescendants())
                {
                    yield return g;
                }
            }
        }

        public void SendMessage(string methodName)
        {
            this.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            this.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in this.components.OfType<MonoBehaviour>().ToList())
            {
                received |= Runtime.Invoke(behaviour, methodName, value);
            }

            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            // Only an exact name match is found in this stub, unlike Unity, where a name
            // containing '/' is read as a path through the hierarchy.
            return Runtime.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
