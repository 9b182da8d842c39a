/*
 * Holds a nested component that sets a parent RectTransform's height to a TextMeshPro text's
 * preferred height while keeping the width. It does this at Start and on each OnTextChange call.
 */
using TMPro;
using UnityEngine;

public class UI_LandItem_AdaptHeight : MonoBehaviour
{
    public class ResizeParent : MonoBehaviour
    {
        public TextMeshProUGUI text;           // 绑定的TextMeshProUGUI组件
        public RectTransform parentTransform;  // 被调整高度的父级RectTransform

        void Start()
        {
            // 初始设置父级高度为文本高度
            UpdateParentSize();
        }

        // 当文本内容变化时调用此方法
        public void OnTextChange()
        {
            UpdateParentSize();
        }

        // 更新父级高度
        private void UpdateParentSize()
        {
            float textHeight = text.preferredHeight;
            parentTransform.sizeDelta = new Vector2(parentTransform.sizeDelta.x, textHeight);
        }
    }
}
