// Stand-in for UnityEngine's GameObject (Unity engine): components, activation, tags, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds an object's component list, with its Transform always first, plus its active flag and
    /// tag. Lookups skip components marked destroyed. AddComponent registers each new MonoBehaviour
    /// with Engine.behaviours, and calls Engine.Awake on it only when the object is active in the
    /// hierarchy.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        private bool active = true;
        private string objectTag = "Untagged";
        private Transform objectTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        // typeof(RectTransform) among the components makes the object's transform a RectTransform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            objectTransform = rect ? new RectTransform() : new Transform();
            objectTransform.gameObject = this;
            this.components.Add(objectTransform);
            Engine.roots.Add(objectTransform);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        // A clone under construction: not yet in the hierarchy, given its transform by the cloner.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            objectTransform = transform;
            transform.gameObject = this;
            components.Add(transform);
        }

        public Transform transform
        {
            get { return objectTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return objectTag; }
            // Any string is accepted, and null becomes "Untagged", unlike Unity, which throws when
            // the tag is not defined in the project.
            set { objectTag = value ?? "Untagged"; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = objectTransform;
                while (t != null)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                    t = t.parent;
                }
                return true;
            }
        }

        internal void SetActiveRaw(bool value)
        {
            active = value;
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            Engine.HierarchyChanged(this, wasActive);
        }

        public bool CompareTag(string tag)
        {
            return objectTag == tag;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in objectTransform.children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (destroyed)
            {
                throw new InvalidOperationException("AddComponent on a destroyed GameObject (" + name + ").");
            }
            if (componentType == typeof(RectTransform))
            {
                if (!(objectTransform is RectTransform))
                {
                    RectTransform rect = new RectTransform();
                    objectTransform.MoveTo(rect);
                    objectTransform = rect;
                }
                return objectTransform;
            }
            if (componentType == typeof(Transform))
            {
                return objectTransform;
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + componentType + " is not a concrete Component.");
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            SerializedFields.FillDefaults(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                Engine.behaviours.Add(behaviour);
                if (activeInHierarchy)
                {
                    Engine.Awake(behaviour);
                }
            }
            return component;
        }

        // The first active object with this name, in hierarchy order.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.AllGameObjects(false))
            {
                // The whole name must match, so unlike Unity, a name containing '/' is not walked
                // as a path through the hierarchy.
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
