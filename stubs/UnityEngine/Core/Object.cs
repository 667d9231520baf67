// Stand-in for the Unity engine: Object, the base of every engine object (name, Instantiate, Destroy, null-on-destroyed).
using System;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int s_NextId;

        [NonSerialized] private string m_Name = string.Empty;
        [NonSerialized] private int m_InstanceId;

        /// <summary>Set once the object is destroyed; from then on it equals null.</summary>
        [NonSerialized] internal bool m_Destroyed;

        /// <summary>Set by Destroy; the object goes at the end of the frame.</summary>
        [NonSerialized] internal bool m_DestroyPending;

        public Object()
        {
            m_InstanceId = Interlocked.Increment(ref s_NextId);
        }

        /// <summary>The name; a component shares its GameObject's name.</summary>
        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.m_Name : m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && !ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Name = value;
                else m_Name = value;
            }
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        /// <summary>
        /// Makes the copy that Instantiate returns for an object that is neither a GameObject nor a
        /// Component (default: a memberwise copy with a new id and "(Clone)" on the name).
        /// </summary>
        protected internal virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = false;
            copy.m_DestroyPending = false;
            copy.m_Name = m_Name + "(Clone)";
            return copy;
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ----- Instantiate -----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays);
        }

        // ----- Destroy -----

        /// <summary>Destroys the object at the end of the current (or next) frame.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            Runtime.s_PendingDestroy.Add(obj);
        }

        /// <summary>Destroys the object at once.</summary>
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) Runtime.DestroyGameObject(go);
            else if (obj is Component c) Runtime.DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        /// <summary>Keeps a root GameObject (and all below it) through scene loads; as in Unity, a child only gets a warning.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c) go = c.gameObject;
            if (IsNull(go)) return;
            if (go.transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.m_Kind == GameObject.Kind.Scene) go.m_Kind = GameObject.Kind.DontDestroy;
        }

        /// <summary>The first active object of type T in the loaded scene (templates excluded).</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Runtime.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }
    }
}
