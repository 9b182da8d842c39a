// Stand-in for Unity's UnityEngine.UI.Selectable: the base of the interactive UI controls; keeps interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
