// Stand-in for Unity's UnityEngine.ScriptableObject: a data object made with CreateInstance (its Awake and
// OnEnable run then, as in Unity); the inspector's assets are created in memory this way.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.Fill(so);
            so.name = "";
            Created(so);
            return so;
        }

        internal static void Created(ScriptableObject so)
        {
            CallMessage(so, "Awake");
            CallMessage(so, "OnEnable");
        }

        internal static void CallMessage(ScriptableObject so, string message)
        {
            var m = Messages.Find(so.GetType(), message);
            if (m != null) Engine.Invoke(so, m, null);
        }
    }
}
