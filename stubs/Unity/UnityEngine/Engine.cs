// Stand-in for the Unity player loop (Unity engine): the host runs frames, the engine calls the scripts' magic methods.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The host's handle on the engine: Frame() runs one frame, Clear() empties the world between tests.
    public static class Engine
    {
        internal struct PendingInvoke
        {
            public MonoBehaviour target;
            public MethodInfo method;
            public float due;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly MainThreadContext context = new MainThreadContext();

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Raised once a frame after the scripts' Update, coroutines, invokes and posted continuations.
        internal static event Action Tick;

        // Raised by Clear().
        internal static event Action Cleared;

        // Runs one frame: time, pending scene loads, Start, Update, coroutines, Invoke, posted continuations, Tick, destroys.
        public static void Frame()
        {
            EnsureContext();
            Time.Advance();
            SceneManager.ProcessPendingLoads();

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    object result = Call(b, "Start");
                    if (result is System.Collections.IEnumerator routine && !b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            // This loop calls Update only; Unity also runs FixedUpdate and, after coroutines,
            // LateUpdate.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Call(b, "Update");
                }
            }
            Coroutines.Run();
            RunInvokes();
            context.Pump();
            if (Tick != null)
            {
                Guard(Tick);
            }
            ProcessDestroys();
        }

        // Destroys every object (no OnDestroy), drops coroutines, invokes, posted continuations and scene loads.
        public static void Clear()
        {
            EnsureContext();
            foreach (Transform root in roots.ToArray())
            {
                foreach (GameObject go in Subtree(root.gameObject, true))
                {
                    MarkDestroyed(go);
                }
            }
            roots.Clear();
            behaviours.Clear();
            foreach (Object o in pendingDestroys)
            {
                o.destroyed = true;
            }
            pendingDestroys.Clear();
            invokes.Clear();
            Coroutines.Clear();
            context.Drop();
            SceneManager.Reset();
            Resources.Reset();
            if (Cleared != null)
            {
                Guard(Cleared);
            }
        }

        // Installs the main-thread SynchronizationContext on the calling thread (the one that runs frames).
        internal static void EnsureContext()
        {
            if (SynchronizationContext.Current != context)
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        internal static void LogException(Exception e)
        {
            Debug.LogException(e);
        }

        private static void Guard(Action action)
        {
            foreach (Action a in action.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
        }

        // Every live object in hierarchy order; with includeInactive false, inactive objects and their children are skipped.
        internal static List<GameObject> AllGameObjects(bool includeInactive)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform root in roots.ToArray())
            {
                Collect(root, includeInactive, all);
            }
            return all;
        }

        private static void Collect(Transform t, bool includeInactive, List<GameObject> into)
        {
            if (t.destroyed || !includeInactive && !t.gameObject.activeSelf)
            {
                return;
            }
            into.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                Collect(child, includeInactive, into);
            }
        }

        private static List<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(go.transform, includeInactive, all);
            return all;
        }

        // After SetActive or SetParent: Awake what became active, stop the coroutines of what became inactive.
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                Activate(go);
            }
            else if (wasActive && !isActive)
            {
                // the object itself and the children that were active with it
                List<GameObject> tree = new List<GameObject> { go };
                foreach (Transform child in go.transform.children)
                {
                    Collect(child, false, tree);
                }
                // Only coroutines stop here; Unity also calls OnDisable on each enabled behaviour.
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            Coroutines.StopAll(b);
                        }
                    }
                }
            }
        }

        // Awake for every behaviour of an object tree that is active in the hierarchy and not yet awake.
        internal static void Activate(GameObject go)
        {
            // Only Awake runs; Unity also calls OnEnable on each enabled behaviour as it
            // activates.
            List<MonoBehaviour> pending = new List<MonoBehaviour>();
            foreach (GameObject g in Subtree(go, false))
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour b && !b.awoken)
                    {
                        pending.Add(b);
                    }
                }
            }
            foreach (MonoBehaviour b in pending)
            {
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Awake(b);
                }
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, "Awake");
        }

        // Calls a magic method if the behaviour's class (or a base class) declares it; exceptions are logged.
        internal static object Call(MonoBehaviour b, string magic)
        {
            MethodInfo method = FindMethod(b.GetType(), magic);
            if (method == null)
            {
                return null;
            }
            return Run(b, method);
        }

        private static object Run(MonoBehaviour b, MethodInfo method)
        {
            EnsureContext();
            try
            {
                // through a delegate, so a logged stack starts at the script's method
                if (method.ReturnType == typeof(void))
                {
                    ((Action)method.CreateDelegate(typeof(Action), b))();
                    return null;
                }
                if (!method.ReturnType.IsValueType)
                {
                    return ((Func<object>)method.CreateDelegate(typeof(Func<object>), b))();
                }
                return method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        // The most derived parameterless instance method with this name (public or not), or null.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                Dictionary<string, MethodInfo> methods;
                if (!methodCache.TryGetValue(type, out methods))
                {
                    methods = new Dictionary<string, MethodInfo>();
                    methodCache[type] = methods;
                }
                MethodInfo found;
                if (!methods.TryGetValue(name, out found))
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    {
                        found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    methods[name] = found;
                }
                return found;
            }
        }

        private static void RunInvokes()
        {
            if (invokes.Count == 0)
            {
                return;
            }
            PendingInvoke[] all = invokes.ToArray();
            invokes.Clear();
            List<PendingInvoke> later = new List<PendingInvoke>();
            foreach (PendingInvoke p in all)
            {
                if (p.target.destroyed)
                {
                    continue;
                }
                if (Time.time >= p.due)
                {
                    Run(p.target, p.method);
                }
                else
                {
                    later.Add(p);
                }
            }
            // invokes added while running come after the ones still waiting
            invokes.InsertRange(0, later);
        }

        private static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10 && pendingDestroys.Count > 0; pass++)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o, true);
                }
            }
        }

        // Destroys at once: OnDestroy (when notify and the behaviour was awake), out of the tree, fake null from now on.
        internal static void DestroyNow(Object obj, bool notify)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = Subtree(go, true);
                // Only OnDestroy runs; Unity calls OnDisable first on enabled behaviours of active
                // objects.
                if (notify)
                {
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.components.ToArray())
                        {
                            if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                            {
                                Call(b, "OnDestroy");
                            }
                        }
                    }
                }
                go.transform.Siblings.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (GameObject g in tree)
                {
                    MarkDestroyed(g);
                }
            }
            else if (component != null)
            {
                // No OnDisable comes before OnDestroy here, unlike Unity for an enabled behaviour
                // on an active object.
                if (notify && component is MonoBehaviour b && b.awoken)
                {
                    Call(b, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
                MarkDestroyed(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                MarkDestroyed(c);
            }
        }

        private static void MarkDestroyed(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                Coroutines.StopAll(b);
            }
        }
    }
}
