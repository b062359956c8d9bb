// Stand-in for the Unity player: the frame loop that sends MonoBehaviour messages in Unity's order
// (Awake, OnEnable, Start before the first Update, Update, coroutines, LateUpdate, end of frame, OnDisable,
// OnDestroy, OnApplicationFocus/Pause/Quit), and the scene load that plays the part of Unity's deserializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Runtime
    {
        public enum Liveness
        {
            Live,
            Pending,
            Asset
        }

        internal static Liveness NewObjectLiveness = Liveness.Live;

        private static readonly List<GameObject> objects = new List<GameObject>();

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();

        private static readonly List<Object> destroyQueue = new List<Object>();

        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        private static readonly Stopwatch clock = Stopwatch.StartNew();

        private static double lastFrame;

        /// <summary>
        /// Runs at the end of every frame, after LateUpdate and the pull of the frame's audio.
        /// </summary>
        public static event Action FrameEnded;

        /// <summary>
        /// True once Application.Quit ran; the host's loop stops then.
        /// </summary>
        public static bool QuitRequested { get; private set; }

        internal static double RealSeconds
        {
            get { return clock.Elapsed.TotalSeconds; }
        }

        internal static void Register(GameObject go)
        {
            if (go.liveness != Liveness.Asset)
            {
                objects.Add(go);
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(g => g.liveness == Liveness.Live && !g.destroyed).ToList();
        }

        /// <summary>
        /// Builds a scene as Unity's loader would: the objects made by <paramref name="build"/> get their
        /// still-null serialized references filled, then Awake and OnEnable run; Start runs before their first Update.
        /// </summary>
        public static void LoadScene(Action build)
        {
            List<GameObject> scene = BuildWith(Liveness.Pending, build);
            SceneLoader.FillReferences(scene, Liveness.Pending);
            foreach (GameObject root in scene.Where(g => g.transform.parent == null).ToList())
            {
                Wake(root, Liveness.Live);
            }
        }

        /// <summary>
        /// Builds an asset (a prefab): its still-null serialized references are filled as a scene's are; its
        /// objects never run and are only copied by Instantiate.
        /// </summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            T result = default(T);
            BuildWith(Liveness.Asset, () => result = build());
            GameObject root = result as GameObject ?? (result as Component)?.gameObject;
            if (root != null)
            {
                SceneLoader.FillReferences(root.SelfAndDescendants().ToList(), Liveness.Asset);
            }

            return result;
        }

        private static List<GameObject> BuildWith(Liveness liveness, Action build)
        {
            Liveness previous = NewObjectLiveness;
            int first = objects.Count;
            NewObjectLiveness = liveness;
            try
            {
                build();
            }
            finally
            {
                NewObjectLiveness = previous;
            }

            return objects.Skip(first).Where(g => g.liveness == liveness).ToList();
        }

        internal static void Wake(GameObject root, Liveness liveness)
        {
            List<GameObject> all = root.SelfAndDescendants().ToList();
            foreach (GameObject go in all)
            {
                go.liveness = liveness;
            }

            foreach (GameObject go in all.Where(g => g.activeInHierarchy))
            {
                foreach (Component c in go.Components.ToList())
                {
                    WakeComponent(c);
                }
            }
        }

        internal static void WakeComponent(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Invoke(component, "Awake", null);
            }

            if (component is Behaviour b && b.enabled && !component.destroyed && component.gameObject.activeInHierarchy)
            {
                Invoke(component, "OnEnable", null);
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (go.liveness != Liveness.Live || wasActive == now)
            {
                return;
            }

            ChangeActivation(go, go, now);
        }

        private static void ChangeActivation(GameObject root, GameObject g, bool active)
        {
            if (g != root && !g.activeSelf)
            {
                return;
            }

            foreach (Component c in g.Components.ToList())
            {
                if (active)
                {
                    WakeComponent(c);
                }
                else if (c is Behaviour b && b.enabled && c.awoken)
                {
                    Invoke(c, "OnDisable", null);
                }
            }

            if (!active)
            {
                coroutines.RemoveAll(r => r.Owner.gameObject == g);
            }

            foreach (Transform child in g.transform)
            {
                ChangeActivation(root, child.gameObject, active);
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }

            if (obj is GameObject go)
            {
                foreach (GameObject g in go.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in g.Components.ToList())
                    {
                        DestroyComponent(c);
                    }

                    g.destroyed = true;
                    objects.Remove(g);
                }

                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.RemoveComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.gameObject.liveness == Liveness.Live && c.awoken)
            {
                if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
                {
                    Invoke(c, "OnDisable", null);
                }

                Invoke(c, "OnDestroy", null);
            }

            coroutines.RemoveAll(r => r.Owner == c);
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine(owner, routine, methodName);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.Owner == owner && which(c)).ToList())
            {
                c.Done = true;
                coroutines.Remove(c);
            }
        }

        private static void Step(Coroutine c)
        {
            try
            {
                while (!c.Done)
                {
                    if (!c.Ready())
                    {
                        return;
                    }

                    IEnumerator top = c.Stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.Stack.Pop();
                        c.Done = c.Stack.Count == 0;
                        continue;
                    }

                    object current = top.Current;
                    if (current is IEnumerator nested)
                    {
                        c.Stack.Push(nested);
                    }
                    else
                    {
                        c.Wait(current);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                c.Done = true;
                Debug.LogException(e);
            }

            if (c.Done)
            {
                coroutines.Remove(c);
            }
        }

        /// <summary>
        /// Runs one frame, waiting first so that frames come at the target frame rate.
        /// </summary>
        public static void Frame()
        {
            // A targetFrameRate of zero or less paces frames at 60 a second here, while Unity uses
            // the platform's default rate instead.
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double wait = lastFrame + 1.0 / rate - RealSeconds;
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }

            double now = RealSeconds;
            Time.Advance((float)Math.Min(now - lastFrame, Time.maximumDeltaTime));
            lastFrame = now;
            Input.BeginFrame();

            List<Behaviour> behaviours = Running();
            foreach (Behaviour b in behaviours.Where(b => !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                Invoke(b, "Start", null);
            }

            SendToRunning(behaviours, "Update");
            foreach (Coroutine c in coroutines.Where(c => !(c.Waiting is WaitForEndOfFrame)).ToList())
            {
                Step(c);
            }

            SendToRunning(behaviours, "LateUpdate");
            AudioOutput.Pull(Time.unscaledDeltaTime);
            FrameEnded?.Invoke();
            foreach (Coroutine c in coroutines.Where(c => c.Waiting is WaitForEndOfFrame).ToList())
            {
                c.Waiting = null;
                Step(c);
            }

            foreach (Object o in destroyQueue.ToList())
            {
                DestroyNow(o);
            }

            destroyQueue.Clear();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds or the real time runs out; returns whether it held.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = RealSeconds + timeoutSeconds;
            while (!condition())
            {
                if (RealSeconds > end)
                {
                    return false;
                }

                Frame();
            }

            return true;
        }

        /// <summary>
        /// Sends OnApplicationFocus or OnApplicationPause to every running behaviour, as the OS would.
        /// </summary>
        public static void SendApplicationMessage(string message, bool value)
        {
            SendToRunning(Running(), message, value);
        }

        internal static void Quit()
        {
            // Quitting here sends OnApplicationQuit and saves the prefs but destroys nothing, so
            // OnDisable and OnDestroy do not follow as they do when a Unity player exits; the host
            // has to stop its own loop on QuitRequested.
            if (!QuitRequested)
            {
                QuitRequested = true;
                SendToRunning(Running(), "OnApplicationQuit");
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Destroys every object and forgets all state, so that a test starts from an empty player.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }

            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            QuitRequested = false;
            FrameEnded = null;
        }

        private static List<Behaviour> Running()
        {
            return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<Behaviour>().ToList();
        }

        private static void SendToRunning(List<Behaviour> behaviours, string message, object arg = null)
        {
            foreach (Behaviour b in behaviours)
            {
                if (b.isActiveAndEnabled && !b.destroyed && (b.started || message.StartsWith("OnApplication")))
                {
                    Invoke(b, message, arg);
                }
            }
        }

        /// <summary>
        /// Calls the named message on the component if its type declares one, with or without the argument;
        /// an exception is logged as Unity does and does not stop the loop.
        /// </summary>
        internal static bool Invoke(Component target, string message, object arg)
        {
            Type type = target.GetType();
            MethodInfo method = arg == null ? FindMethod(type, message, 0) ?? FindMethod(type, message, 1) : FindMethod(type, message, 1) ?? FindMethod(type, message, 0);
            if (method == null)
            {
                return false;
            }

            try
            {
                method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }

            return true;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, parameterCount), out MethodInfo found))
                {
                    return found;
                }

                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition);
                }

                methods[(type, name, parameterCount)] = found;
                return found;
            }
        }
    }
}
