using System.Collections.Generic;
using Common;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The wheel of the map events (effect "SpinWheel(id)" → MapManager.SpinWheel). The map event
/// with that id gives the wheel's sectors: one per choice, labelled with its Description. A sector
/// is drawn with the run's seeded random, the wheel turns to it, and when it stops the sector's
/// Effect runs like a choice's: parts split by '#', "Exit" closes the event page, every other part
/// goes to EffectHandle.ExecuteResult with the "MapEvent" trigger.
/// </summary>
public class Spin : MonoBehaviour
{
    [Header("引用")]
    public GameObject WheelPage;// 转盘界面
    public Transform Wheel;// 转动的盘面
    public List<TextMeshProUGUI> TMP_Sectors;// 每个扇区的文字
    [Header("参数")]
    public int Turns = 5;// 停下前转的整圈数
    public float SpinDuration = 3f;
    public float HideDelay = 1f;// 停下后多久关闭转盘界面

    [Header("数据")]
    public string NowWheelID;
    public int ResultIndex = -1;
    public bool isSpinning;

    private Tween tween;

    /// <summary>
    /// 转动id对应的转盘，停下后执行结果
    /// </summary>
    public void HandleSpin(string id)
    {
        if (isSpinning)
        {
            Debug.LogWarning("[转盘]正在转动，忽略：" + id);
            return;
        }
        Class_MapEvent wheel = DataManager.instance.GetMapEventByID(id, true);
        if (wheel == null || wheel.Choices == null || wheel.Choices.Count == 0)
        {
            Debug.LogError("[转盘]没有找到转盘：" + id);
            return;
        }

        NowWheelID = id;
        int count = wheel.Choices.Count;
        // 扇区文字
        for (int i = 0; i < TMP_Sectors.Count; i++)
        {
            TMP_Sectors[i].gameObject.SetActive(i < count);
            if (i < count)
                TMP_Sectors[i].text = wheel.Choices[i].Description;
        }

        ResultIndex = CommonFunc.RandomInt(0, count - 1);
        MapEventChoice result = wheel.Choices[ResultIndex];
        Debug.Log("[转盘]" + id + " 结果：" + ResultIndex);

        // 扇区i逆时针排在 i*360/count 度；顺时针转Turns圈后让它停在指针（0度）处
        float step = 360f / count;
        float endZ = -(Turns * 360f + ResultIndex * step);

        isSpinning = true;
        WheelPage.SetActive(true);
        Wheel.localEulerAngles = Vector3.zero;
        if (tween != null && tween.IsActive())
            tween.Kill();
        tween = Wheel.DOLocalRotate(new Vector3(0, 0, endZ), SpinDuration, RotateMode.FastBeyond360)
            .SetEase(Ease.OutCubic)
            .OnComplete(() => OnSpinEnd(result));
    }

    void OnSpinEnd(MapEventChoice result)
    {
        isSpinning = false;
        MapManager.instance.AppendNodeLog(NowWheelID + "转盘转到了[" + (ResultIndex + 1) + "]:" + result.Description);

        string[] effects = result.Effect.Replace(" ", "").Split('#');
        foreach (var effect in effects)
        {
            if (effect == "Exit")
                MapManager.instance.CloseEventPage();
            else
                EffectHandle.ExecuteResult(effect, "MapEvent", out _);
        }
        MapManager.instance.EventCameraRenderOnce();

        tween = DOVirtual.DelayedCall(HideDelay, () => WheelPage.SetActive(false));
    }
}
