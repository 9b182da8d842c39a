// Stand-in for Unity's UnityEngine.GameObject: name, tag, layer, active state, its components (always a Transform
// first), AddComponent/GetComponent(s), Find, and the scene it belongs to. SetActive drives OnEnable/OnDisable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Starts its component list with its Transform, registers itself with the engine when built,
    /// and tells the engine through ActivationChanged only when a change of activeSelf flips
    /// activeInHierarchy. Component lookups skip components already flagged destroyed.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal int m_SceneHandle;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>
        /// The register argument is not read, so every object built here is registered with the
        /// engine, clones included.
        /// </summary>
        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_SceneHandle = SceneManager.ActiveHandle;
            Engine.RegisterGameObject(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;

        public string tag
        {
            get => m_Tag;
            // Any non-empty tag is kept as given. Unity throws for a tag not defined in its Tag
            // Manager, and this stub has no such list.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public int layer { get; set; }

        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActivationChanged(this, now);
        }

        // ---- Components -------------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    m_Transform.ReplaceWith(new RectTransform());
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            SerializedFields.Fill(component);
            Attach(component);
            if (component is MonoBehaviour mb && activeInHierarchy) Engine.AwakeAndEnable(mb);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
            if (component is MonoBehaviour mb) Engine.RegisterBehaviour(mb);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => Hierarchy(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // This object and its descendants, depth first; inactive ones (and what is under them) only when asked.
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (m_Destroyed || (!includeInactive && !activeInHierarchy)) yield break;
            var stack = new Stack<Transform>();
            stack.Push(m_Transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.m_Destroyed || (!includeInactive && !t.m_GameObject.m_ActiveSelf)) continue;
                yield return t.m_GameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }
    }
}
