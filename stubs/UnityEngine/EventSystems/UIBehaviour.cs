// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of the uGUI components (a MonoBehaviour
// whose OnEnable/OnDisable the engine loop calls like any script's).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}
