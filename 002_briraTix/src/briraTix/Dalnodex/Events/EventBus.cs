/*
 * Runs a process-wide publish/subscribe hub through one lazily created instance. When the instance
 * is created, it collects every class in the events Models namespace of this assembly. Subscribe
 * stores an object under each of those types whose IEventListener<T> it implements. PostEvent
 * calls HandleEvent on each listener stored for the message's type. A listener gets only events
 * posted after it subscribes, and it stays in the shared dictionary until Unsubscribe removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace briraTix.Dalnodex.Events
{
    public class EventBus
    {
        /// <summary>
        /// Maps each event type to its listeners. A key is added on the first subscription for that
        /// type and is never removed.
        /// </summary>
        private readonly Dictionary<Type, List<object>> listeners;

        private List<Type> eventTypes;

        private static EventBus instance;

        public static EventBus Instance {
            get {
                // The constructor is private, so this getter is the only way to reach the bus.
                return instance ?? (instance = new EventBus ());
            }
        }

        /// <summary>
        /// The body is empty; calling it through Instance only forces the bus and its type list to
        /// be built.
        /// </summary>
        public void Initialize ()
        {
        }

        private EventBus ()
        {
            listeners = new Dictionary<Type, List<object>> ();
            CreateListOfTypes ();
        }

        private void CreateListOfTypes ()
        {
            // Only classes in briraTix.Dalnodex.Events.Models from this assembly can get listeners.
            // A type posted but not in this list finds none, and PostEvent returns without
            // delivering.
            IEnumerable<Type> types = Assembly.GetExecutingAssembly ().GetTypes ().Where (t => t.IsClass && t.Namespace == "briraTix.Dalnodex.Events.Models");
            eventTypes = types.ToList ();
        }

        public void Subscribe (object listener)
        {
            foreach (Type eventType in eventTypes) {
                Type listenerType = typeof(IEventListener<>).MakeGenericType (eventType);
                // One object may match several types and is then stored under each of them.
                if (listener.GetType ().GetInterfaces ().Contains (listenerType)) {
                    AddEntry (eventType, listener);
                }
            }
        }

        private void AddEntry (Type type, object listener)
        {
            if (!listeners.ContainsKey (type)) {
                listeners.Add (type, new List<object> ());
            }

            // Duplicates are skipped, so an object that subscribes twice still receives each event
            // once.
            if (!listeners [type].Contains (listener)) {
                listeners [type].Add (listener);
            }
        }

        public void Unsubscribe (object listener)
        {
            foreach (KeyValuePair<Type, List<object>> entry in listeners) {
                if (entry.Value.Contains (listener)) {
                    entry.Value.Remove (listener);
                }
            }
        }

        /// <summary>
        /// The lookup uses TEvent as written at the call site, not message.GetType(). A model
        /// posted as object or as a base type therefore reaches no listener.
        /// </summary>
        public void PostEvent<TEvent> (TEvent message) where TEvent : class
        {
            if (message == null) {
                Debug.LogError ("Null Event!");
                return;
            }

            if (!listeners.ContainsKey (typeof(TEvent))) {
                return;
            }

            // Listeners run synchronously, in subscription order, over a copy of the list, so a
            // listener may subscribe or unsubscribe while it handles the event.
            listeners [typeof(TEvent)].ToList ().ForEach (l => (l as IEventListener<TEvent>).HandleEvent (message));
        }
    }
}
