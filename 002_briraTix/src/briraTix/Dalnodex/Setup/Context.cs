/*
 * A small container built on reflection. Subclasses register types with AddSingleton and AddEvent.
 * Create builds a registered type once, stores it in instances and returns the stored object on
 * later calls. Constructor parameters are filled by calling Create recursively for each parameter
 * type, and properties marked Inject whose type is a registered event are then filled the same
 * way. GetInstance does the same but accepts singleton types only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using briraTix.Dalnodex.Exceptions;
using briraTix.Dalnodex.Utilities.Annotations;

namespace briraTix.Dalnodex.Setup
{
    public class Context
    {
        private readonly List<Type> singletonTypes;
        private readonly List<Type> eventTypes;
        /// <summary>
        /// Maps each built type to its single object. Only CreateClass adds entries.
        /// </summary>
        private readonly Dictionary<Type, object> instances;

        public Context()
        {
            this.instances = new Dictionary<Type, object>();
            this.singletonTypes = new List<Type>();
            this.eventTypes = new List<Type>();
        }
        
        protected void AddSingleton<T>()
        {
            this.singletonTypes.Add(typeof(T));
        }

        protected void AddEvent<T>()
        {
            this.eventTypes.Add(typeof(T));
        }

        public T Create<T>()
        {
            // A type must be in one of the two lists. Each constructor parameter type, resolved
            // through Create below, must be registered as well.
            if (!this.singletonTypes.Contains(typeof(T)) && !this.eventTypes.Contains(typeof(T)))
            {
                throw new TypeNotRegistered();
            }

            if (this.instances.ContainsKey(typeof(T)))
            {
                return (T)this.instances[typeof(T)];
            }
            
            // GetConstructors returns only public instance constructors. When there are none, the
            // parameterless path is taken. Otherwise only the first constructor returned is used.
            if (typeof(T).GetConstructors().Length == 0)
            {
                return this.CreateClass<T>(null);
            }

            var ctor = typeof(T).GetConstructors()[0];
            if (ctor.GetParameters().Length == 0)
            {
                return this.CreateClass<T>(null);
            }

            var parameters = ctor.GetParameters();
            var vals = new object[parameters.Length];
            
            for (var i = 0; i < parameters.Length; i++)
            { 
                // Create is public, so reflection can find it by name. For a constructor (A a, B
                // b), A and B are each taken from the cache or built first, then passed in that
                // order.
                var method = this.GetType().GetMethod("Create").MakeGenericMethod(parameters[i].ParameterType);
                vals[i] = method.Invoke(this, null);
            }
            
            return this.CreateClass<T>(vals);
        }

        private T CreateClass<T>(object[] parameters)
        {
            // Activator.CreateInstance<T> needs a public parameterless constructor. With
            // arguments, the constructor is matched by the runtime types of the values.
            var val = parameters == null ? Activator.CreateInstance<T>() : (T)Activator.CreateInstance(typeof(T), parameters);

            foreach (var prop in TypeDescriptor.GetProperties(typeof(T)).Cast<PropertyDescriptor>().ToList())
            {
                foreach (Attribute attr in prop.Attributes)
                {
                    // A property is injected only when its type is a registered event type and it
                    // also carries Inject. Properties of singleton types are left unset.
                    if (this.eventTypes.Contains(prop.PropertyType) && attr is Inject)
                    {
                        
                        var obj = this.GetType().GetMethod("Create").MakeGenericMethod(prop.PropertyType).Invoke(this, null);
                        // GetProperty finds only public properties, and SetValue needs a setter on
                        // that property.
                        typeof(T).GetProperty(prop.Name).SetValue(val, obj, null);
                    }
                }
            }

            // Dictionary.Add throws if the type is already present. Create checks the cache first
            // so that this does not happen.
            this.instances.Add(typeof(T), val);
            return val;
        }

        public T GetInstance<T>()
        {
            if (!this.singletonTypes.Contains(typeof(T)))
            {
                throw new TypeNotRegistered();
            }

            if (!this.instances.ContainsKey(typeof(T)))
            {
                // Create stores the new object in instances, so the lookup below finds it.
                this.Create<T>();
            }

            return (T)this.instances[typeof(T)];
        }
    }
}
