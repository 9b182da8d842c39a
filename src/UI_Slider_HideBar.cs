/*
 * Fades a scroll rect's scrollbar. Each scroll shows it at full alpha and restarts a coroutine
 * that waits hideDelay seconds, then lowers alpha from 1 to 0 over hideDuration, stepping once per
 * fixed update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI_Slider_HideBar : MonoBehaviour
{
    private ScrollRect scrollRect;
    public CanvasGroup scrollbar;
    public float hideDelay = 0.1f;
    public float hideDuration = 0.5f;
    private Coroutine hideCoroutine;
    private Vector2 lastPos = Vector2.negativeInfinity;

    void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener(OnScroll);
    }

    void OnScroll(Vector2 position)
    {
        if (scrollbar.alpha == 0)
        {
            scrollbar.alpha = 1;
        }
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        // Restarting the coroutine on every scroll keeps the bar visible while scrolling
        // continues.
        hideCoroutine = StartCoroutine(HideScrollbarAfterDelay());
    }

    IEnumerator HideScrollbarAfterDelay()
    {
        yield return new WaitForSeconds(hideDelay);

        float time = Time.time;
        while (Time.time - time < hideDuration)
        {
            scrollbar.alpha = Mathf.Lerp(1, 0, (Time.time - time) / hideDuration);
            yield return new WaitForFixedUpdate();
        }

        scrollbar.alpha = 0;
    }
}
