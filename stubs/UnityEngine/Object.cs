// Stand-in for Unity's UnityEngine.Object: names, instance ids, Unity's "fake null" for destroyed objects,
// Destroy (at the end of the frame), Instantiate (clones the object tree and the components' fields),
// DontDestroyOnLoad and FindObject(s)OfType over the live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;

        int m_InstanceID = --s_NextInstanceID;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c ? (c.m_GameObject != null ? c.m_GameObject.name : "") : m_Name;
            set
            {
                if (this is Component c && c.m_GameObject != null) c.m_GameObject.name = value;
                else m_Name = value ?? "";
            }
        }

        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            if (other == null) return m_Destroyed;
            return false;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            if (!xAlive && !yAlive) return true;
            if (!xAlive || !yAlive) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        // ---- Destroy ------------------------------------------------------------------------------------

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (!IsAlive(go)) return;
            Transform root = go.transform.root;
            if (root != go.transform)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_SceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }

        // ---- Find -----------------------------------------------------------------------------------------

        public static T FindObjectOfType<T>() where T : Object
            => (T)Engine.FindObjects(typeof(T), false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => Engine.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();

        // ---- Instantiate ------------------------------------------------------------------------------------

        public static T Instantiate<T>(T original) where T : Object
            => (T)Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);

        // A fresh copy of this object with its own id (used by the cloner for objects that are not GameObjects).
        internal Object CloneShallow()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = --s_NextInstanceID;
            copy.m_Destroyed = false;
            return copy;
        }
    }

    // Stand-in for Unity's UnityEngine.UnityException.
    public class UnityException : Exception
    {
        /// <summary>
        /// Only the parameterless and message constructors are here; Unity's UnityException also
        /// has one that takes an inner exception.
        /// </summary>
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
