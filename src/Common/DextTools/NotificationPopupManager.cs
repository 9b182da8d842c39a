using System.Collections;
using TMPro;
using UnityEngine;

namespace Common.DextTools
{
    /// <summary>
    /// 游戏提示弹窗：显示标题（如 "Warning"、"Error"）和内容，ShowTime 秒后自动关闭。
    /// A new tip replaces the one on screen and starts its time again. Kept from Scene_Begin on; a later copy
    /// destroys itself.
    /// </summary>
    public class NotificationPopupManager : MonoBehaviour
    {
        public static NotificationPopupManager instance;

        [Header("引用")]
        public GameObject Popup;
        public TextMeshProUGUI TMP_Title;
        public TextMeshProUGUI TMP_Content;

        [Header("显示")]
        public float ShowTime = 3f;

        private Coroutine hideCoroutine;

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void ShowGametip(string title, string content)
        {
            Debug.Log($"[提示][{title}] {content}");
            TMP_Title.text = title;
            TMP_Content.text = content;
            Popup.SetActive(true);
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }
            hideCoroutine = StartCoroutine(HideAfterShowTime());
        }

        private IEnumerator HideAfterShowTime()
        {
            // 菜单里可能暂停了时间，用真实时间计时
            yield return new WaitForSecondsRealtime(ShowTime);
            Popup.SetActive(false);
            hideCoroutine = null;
        }
    }
}
