// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the enabled EventSystem components, the first of
// which is `current` (null while there is none, as in Unity). Nothing is drawn, so a UI raycast finds nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        static EventSystem()
        {
            EngineLoop.Resetting += _systems.Clear;
        }

        public static EventSystem current => _systems.Count > 0 ? _systems[0] : null;

        // Whether move/submit/cancel events are sent (kept; there is no navigation input).
        public bool sendNavigationEvents { get; set; } = true;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!_systems.Contains(this)) _systems.Add(this);
        }

        protected override void OnDisable()
        {
            _systems.Remove(this);
            base.OnDisable();
        }

        // Every graphic/physics raycaster hit under the pointer, nearest first: the stand-in draws nothing, so the
        // list is left empty.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
