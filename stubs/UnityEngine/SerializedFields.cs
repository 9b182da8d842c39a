// Stand-in for what Unity's serializer does to a component or ScriptableObject made in the editor: every serialized
// field (public or [SerializeField]) of a string, array, List<T> or [Serializable] class type holds a value, never
// null, so the scripts can read them as they do in a scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const int MaxDepth = 7; // Unity's serialization depth limit

        internal static void Fill(object target, int depth = 0)
        {
            if (target == null || depth > MaxDepth) return;
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && depth == 0 && typeof(Object).IsAssignableFrom(t)) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(target) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object value = Create(f.FieldType);
                    if (value == null) continue;
                    f.SetValue(target, value);
                    if (!(value is string) && !f.FieldType.IsArray) Fill(value, depth + 1);
                }
            }
        }

        static object Create(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (!type.IsClass || type.IsAbstract || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return null;
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericTypeDefinition) return null;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
