/*
 * Shows a notification with text and background colour, and after three seconds fades it out over
 * about two seconds and destroys it. SetData starts the three-second timer, which Update checks
 * every frame.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 通知
/// </summary>
public class GE_Notification : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public Image BG;

    private CanvasGroup _canvasGroup;
    private float _instantiateTime;
    private bool _beginDisappear;

    public void Start()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }
   /// <summary>
   /// 设置通知信息
   /// </summary>
   /// <param name="content">信息内容</param>
   /// <param name="color">背景颜色</param>
    public void SetData(string content, Color color)
    {
        Text.text = content;
        BG.color = color;
        // The timer counts from this call.
        _instantiateTime = Time.time;
    }

    private void Update()
    {
        if (!_beginDisappear && Time.time - _instantiateTime > 3)
        {
            StartCoroutine(Disappear());
        }
    }

    IEnumerator Disappear()
    {
        // Set first so later Update frames do not start another fade.
        _beginDisappear = true;
        var duration = 2f;
        var delta = 0.02f;
        // With 2 seconds in steps of 0.02, about a hundred steps lower alpha from 1 towards 0,
        // each waiting 0.02 seconds.
        for (var i = 0f; i <= duration; i += delta)
        {
            {
                _canvasGroup.alpha = 1 - i / duration;
                yield return new WaitForSeconds(delta);
            }
        }
        Destroy(gameObject);
    }
}
