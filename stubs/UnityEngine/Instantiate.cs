// Stand-in for Unity's Object.Instantiate: clones a GameObject tree with its components, copying the components'
// fields as Unity copies serialized data (values, arrays, lists and [Serializable] classes copied; references to
// objects inside the cloned tree pointed at their clones; delegates and other runtime objects left to the new
// component), then runs Awake/OnEnable on the clones if they are active. Other objects (ScriptableObject, Material,
// ...) are copied whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Cloning runs in two passes: CloneTree builds every object, transform and component and
    /// records original-to-clone pairs in one map, then CopyFields fills each cloned component so
    /// that references into the tree land on clones. One visited table serves all components of a
    /// call, so a list or [Serializable] object shared by two fields or two components stays shared
    /// in the clones, and cycles are kept. Unity's serializer copies such plain objects by value,
    /// giving each field its own copy.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");

            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.CloneShallow();
                var seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CopyFields(original, copy, original.GetType(), null, seen, true);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) ScriptableObject.Created(so);
                return copy;
            }

            GameObject source = original as GameObject ?? ((Component)original).m_GameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            var visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, visited, false);
            clone.name = source.name + "(Clone)";

            Transform st = source.m_Transform, ct = clone.m_Transform;
            Vector3 worldPos = st.position;
            Quaternion worldRot = st.rotation;
            Vector3 worldScale = st.lossyScale;
            if ((object)parent != null && parent.m_Destroyed) parent = null;
            if (parent != null)
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
            }
            clone.m_SceneHandle = SceneManager.ActiveHandle;
            if (setPose)
            {
                ct.position = position;
                ct.rotation = rotation;
            }
            else if (parent == null)
            {
                ct.position = worldPos;
                ct.rotation = worldRot;
            }
            else if (worldPositionStays)
            {
                ct.position = worldPos;
                ct.rotation = worldRot;
                Vector3 ps = parent.lossyScale;
                ct.m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }

            if (clone.activeInHierarchy) Engine.ActivationChanged(clone, true);
            return original is GameObject ? clone : map[original];
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // Creates the objects, transforms and components of the tree (no life cycle yet) and maps originals to clones.
        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;

            Transform st = source.m_Transform;
            if (st is RectTransform srt)
            {
                go.m_Transform.ReplaceWith(new RectTransform());
                ((RectTransform)go.m_Transform).CopyRectFrom(srt);
            }
            Transform ct = go.m_Transform;
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            map[st] = ct;

            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.Attach(copy);
                map[c] = copy;
            }

            foreach (Transform child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject childClone = CloneTree(child.m_GameObject, map);
                childClone.m_Transform.m_Parent = ct;
                ct.m_Children.Add(childClone.m_Transform);
            }
            return go;
        }

        static bool IsEngineBase(Type t)
            => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
               || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        // Copies the fields declared from 'type' down to the engine's base classes. With keepUncopied, a field whose
        // value is not copied keeps what dst already holds (dst is a memberwise copy); so it does anyway otherwise.
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, Dictionary<object, object> visited, bool keepUncopied)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                // Every instance field except delegates is copied, including private fields
                // without [SerializeField] and [NonSerialized] fields. Unity's Instantiate copies
                // only serialized fields and leaves the others at their defaults in the clone.
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (TryCopy(f.GetValue(src), map, visited, out object value)) f.SetValue(dst, value);
                }
            }
        }

        // False: the value is not data that Unity would copy (a delegate, a runtime object): leave the clone's own.
        static bool TryCopy(object value, Dictionary<Object, Object> map, Dictionary<object, object> visited, out object result)
        {
            result = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object o:
                    if (map != null && map.TryGetValue(o, out Object mapped)) result = mapped;
                    return true;
                case Delegate _:
                    return false;
            }
            Type type = value.GetType();
            if (type.IsValueType) return true;
            if (visited.TryGetValue(value, out object done))
            {
                result = done;
                return true;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                visited[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    if (TryCopy(array.GetValue(i), map, visited, out object element)) copy.SetValue(element, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                visited[value] = copy;
                foreach (object item in (IList)value)
                    if (TryCopy(item, map, visited, out object element)) copy.Add(element);
                result = copy;
                return true;
            }
            // Dictionaries with a parameterless constructor are copied, keys as they are and
            // values through TryCopy. Unity does not serialize dictionaries, so its Instantiate
            // does not copy them.
            if (value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                visited[value] = copy;
                foreach (DictionaryEntry entry in dictionary)
                    if (TryCopy(entry.Value, map, visited, out object element)) copy[entry.Key] = element;
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && type.Namespace?.StartsWith("System") != true)
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                visited[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(FieldFlags))
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && TryCopy(f.GetValue(value), map, visited, out object fieldValue))
                            f.SetValue(copy, fieldValue);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
