// Stand-in for UnityEngine's Object (Unity engine): names, "fake null" for destroyed objects, Instantiate, Destroy, finding.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives objects Unity's fake null: IsNull treats a destroyed object as null for ==, != and the
    /// bool conversion. Destroy only marks the object and queues it on Engine.pendingDestroys, so
    /// the object still reads as live until the engine finishes it.
    /// </summary>
    public class Object
    {
        private string objectName = "";

        // True once the engine has destroyed the object (end of the frame of Destroy, a scene load, Engine.Clear).
        internal bool destroyed;

        // True between Destroy(...) and the end of the frame.
        internal bool destroyPending;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return IsNull(this);
            }
            Object o = other as Object;
            return o != null && this == o;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return (T)Cloner.Instantiate(original, parent);
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyPending)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed: destroy the GameObject instead (" + obj.name + ").");
                return;
            }
            obj.destroyPending = true;
            Engine.pendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (component != null)
            {
                go = component.gameObject;
            }
            if (IsNull(go))
            {
                return;
            }
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.AllGameObjects(false))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t && !c.destroyed)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }
}
