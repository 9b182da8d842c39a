// Stand-in for Unity's UnityEngine.UI layout: VerticalLayoutGroup (an enabled flag; nothing is laid out) and
// LayoutRebuilder.ForceRebuildLayoutImmediate (nothing to rebuild).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
