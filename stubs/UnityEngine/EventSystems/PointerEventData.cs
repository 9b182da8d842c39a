// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: the pointer event handed to the handler
// interfaces; a plain value holder that tests fill.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        // Screen position of the pointer.
        public Vector2 position { get; set; }
    }
}
