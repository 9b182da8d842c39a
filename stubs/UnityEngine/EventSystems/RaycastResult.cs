// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult: one hit of EventSystem.RaycastAll.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
