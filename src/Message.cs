using DG.Tweening;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

/// <summary>
/// 游戏内消息栏：每条消息显示一行，停留 ShowTime 秒后淡出并销毁。扣血和时间护盾破碎时也会显示消息。
/// Health loss arrives as the OnHealthSub event; GameFlowManager calls OnHealthSub directly for the loss
/// that ends the game, since no event is broadcast then.
/// </summary>
public class Message : MonoBehaviour
{
    public static Message instance;

    [Header("引用")]
    public TextMeshProUGUI Prefab_Message;
    public Transform Parent_Message;

    [Header("显示")]
    public float ShowTime = 2f;
    public float FadeTime = 0.5f;
    public Color Color_Normal = Color.white;
    public Color Color_Warning = Color.red;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        EventManager.AddListener<OnHealthSub>(OnHealthSub);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<OnHealthSub>(OnHealthSub);
    }

    /// <summary>
    /// 添加一条消息，isWarning 为 true 时用警告色显示
    /// </summary>
    public void AddMessage(string text, bool isWarning = false)
    {
        Debug.Log("[Message] " + text);
        TextMeshProUGUI message = Instantiate(Prefab_Message, Parent_Message);
        message.gameObject.SetActive(true);
        message.transform.SetAsLastSibling();
        message.text = text;
        message.color = isWarning ? Color_Warning : Color_Normal;
        message.DOFade(0, FadeTime).SetDelay(ShowTime).OnComplete(() =>
        {
            Destroy(message.gameObject);
        });
    }

    /// <summary>
    /// 扣血消息，e.Value 为扣除的血量（正数）
    /// </summary>
    public void OnHealthSub(OnHealthSub e)
    {
        if (e.Value <= 0)
        {
            return;
        }
        string str = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Message-HealthSub");
        AddMessage(string.Format(str, e.Value), true);
    }

    /// <summary>
    /// 每年的时间护盾抵挡了时间爆炸后破碎
    /// </summary>
    public void OnTimeShieldBreak()
    {
        AddMessage(LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Message-TimeShieldBreak"));
    }
}
