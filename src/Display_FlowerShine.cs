/*
 * Loops the flower material's _Color through the Colors list while pulsing the flower's scale
 * between startScale and endScale, one step every duration seconds. OnEnable calls Display, which
 * stops any running loop before starting a new one, so only one coroutine drives the material and
 * transform. Each step blends from the last color reached to the next list entry and reverses the
 * scale direction, wrapping the index by modulo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Display_FlowerShine : MonoBehaviour
{
    public Material Mat_Flower;
    public List<Color> Colors; // 你设置的颜色列表
    public Transform Flower;

    public float duration = 1f;             // 每个颜色持续的时间
    public Vector3 startScale = Vector3.one; // 初始缩放
    public Vector3 endScale = Vector3.one * 1.2f; // 目标缩放

    private Coroutine colorRoutine;

    private void OnEnable()
    {
        Display();
    }

    public void Display()
    {
        if (colorRoutine != null)
            StopCoroutine(colorRoutine);
        colorRoutine = StartCoroutine(SmoothSwitchColorsAndScale());
    }

    IEnumerator SmoothSwitchColorsAndScale()
    {
        // A missing reference or an empty list ends the coroutine at once and changes nothing.
        if (Colors == null || Colors.Count == 0 || Mat_Flower == null || Flower == null)
            yield break;

        int index = 0;
        // The first step starts from whatever _Color the material already holds.
        Color currentColor = Mat_Flower.GetColor("_Color");
        bool scaleUp = true;

        while (true)
        {
            Color targetColor = Colors[index];
            float elapsed = 0f;

            // 设置当前动画的起始和目标缩放值
            Vector3 scaleFrom = scaleUp ? startScale : endScale;
            Vector3 scaleTo = scaleUp ? endScale : startScale;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // Clamped so the last frame lands exactly on the target even when elapsed
                // overshoots duration.
                float t = Mathf.Clamp01(elapsed / duration);

                // 插值改变颜色
                Color lerpedColor = Color.Lerp(currentColor, targetColor, t);
                Mat_Flower.SetColor("_Color", lerpedColor);

                // 插值改变缩放
                Vector3 lerpedScale = Vector3.Lerp(scaleFrom, scaleTo, t);
                Flower.localScale = lerpedScale;

                yield return null;
            }

            // With a zero or negative duration the inner loop never runs, so the target is set
            // directly and one frame is yielded so the outer loop does not spin within a single
            // frame.
            if (duration <= 0f)
            {
                Mat_Flower.SetColor("_Color", targetColor);
                Flower.localScale = scaleTo;
                yield return null;
            }

            // 当前颜色过渡完成
            currentColor = targetColor;
            // With three colors the index runs 0, 1, 2, 0; because scale flips every step, an odd
            // count pairs each color with the opposite scale direction on the next pass.
            index = (index + 1) % Colors.Count;
            scaleUp = !scaleUp; // 切换缩放方向
        }
    }
}
