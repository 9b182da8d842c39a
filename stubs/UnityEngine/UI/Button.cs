// Stand-in for Unity's UnityEngine.UI.Button: keeps interactable and its onClick event, which the code and the
// tests invoke (there is no pointer input to press it).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
