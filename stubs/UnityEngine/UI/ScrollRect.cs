// Stand-in for Unity's UnityEngine.UI.ScrollRect: keeps the normalized scroll position and raises onValueChanged
// when it changes. There is no content to measure, so the position is what was set (1 = top).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        private Vector2 _normalizedPosition = new Vector2(0f, 1f);

        public float verticalNormalizedPosition
        {
            get => _normalizedPosition.y;
            set
            {
                if (_normalizedPosition.y == value) return;
                _normalizedPosition.y = value;
                onValueChanged.Invoke(_normalizedPosition);
            }
        }
    }
}
