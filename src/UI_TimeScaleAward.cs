/*
 * Controls one award marker on the time scale. MoveOut plays Out, tweens the icon material's
 * _GreyscaleBlend to 0 and, unless loading, grants the award. MoveBack plays In, restores the
 * blend and allows the next award. An award is granted at most once per move out, and only when
 * IsUpgrade is set and the marker is not forbidden. Forbid counts in years and rounds are counted
 * down by YearEnd and RoundEnd events.
 */
using DG.Tweening;
using Manager;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class UI_TimeScaleAward : MonoBehaviour
{
    public Image Image_TimeScaleAward_BG;   // 时间刻度奖励的背景图片
    public TMPro.TextMeshProUGUI TMP_Text;
    public Image Image_Award;   // 时间刻度奖励的图标

    public int NeedTimeLabelOffset; // 需要的时间刻度偏移量

    public GameObject Explain;  // 解释说明

    public Vector3 OutPos;  // Out位置

    private Animator _animator; // 动画控制器
    [SerializeField]
    private Vector3 _originPos;   // 初始位置
    float _originAwardBGAlpha;  // 初始的时间刻度奖励的背景图片的透明度
    float _originGrayScale; // 初始灰阶,shader中是为彩图不为灰阶
    Color _originTextColor; //初始文本颜色
    [SerializeField]
    private bool _isOut = false;    // 是否外出

    [Tooltip("是否升级可用")]
    public bool IsUpgrade = false;   // 是否升级状态
    bool haveAwarded = false;   // 是否已经奖励

    private Material tempMat;  // 临时材质
    private Tweener TweenerMat;

    public GameObject[] ActiveGOs;
    public GameObject[] DisactiveGOs;

    public int ForbidYears = 0;
    public int ForbidRounds = 0;
    public GameObject ForbidSignal;
    public bool isForbidden = false;
    void Start()
    {
        _animator = GetComponent<Animator>();
        _originPos = transform.localPosition;
        // Works on a copy of the material, so tweening its properties changes only this icon.
        tempMat = new Material(Image_Award.material);
        Image_Award.material = tempMat;
        _originAwardBGAlpha = Image_TimeScaleAward_BG.color.a;
        if (TMP_Text != null)
        {
            _originTextColor = TMP_Text.color;
        }

        Manager.EventManager.AddListener<Manager.YearEnd>(OnYearEnd);
        Manager.EventManager.AddListener<Manager.RoundEnd>(OnRoundEnd);
    }

    private void OnDestroy()
    {
        Manager.EventManager.RemoveListener<Manager.YearEnd>(OnYearEnd);
        Manager.EventManager.RemoveListener<Manager.RoundEnd>(OnRoundEnd);
    }

    private void Init()
    {
        SetState(this.IsUpgrade);
        Forbid(ForbidRounds, "Round");
        Forbid(ForbidYears, "Year");
    }

    /// <summary>
    /// Passing true moves the marker out without granting the award; calls made while already out
    /// return at once.
    /// </summary>
    [Button("Out")]
    public void MoveOut(bool isLoadSetTimeLabel = false)
    {
        //如果已经外部，则不执行
        if (_isOut)
        {
            return;
        }
        _isOut = true;
        // Killing any running material tween first keeps MoveOut and MoveBack from both driving
        // _GreyscaleBlend.
        if (TweenerMat != null && TweenerMat.IsActive())
        {
            TweenerMat.Kill();
        }
        TweenerMat = tempMat.DOFloat(0, "_GreyscaleBlend", 0.8f);
        tempMat.DisableKeyword("HSV_ON");
        _animator.Play("Out");

        if (!isLoadSetTimeLabel)
        {
            Award();

        }
    }

    public void Award()
    {
        if (!IsUpgrade || haveAwarded || isForbidden)
        {
            return;
        }
        haveAwarded = true;
        // NeedTimeLabelOffset 2 broadcasts a money change of 1, 1 calls RandomGrow(2) and 0 calls
        // AllGrow(1). Any other value grants nothing, though haveAwarded is still set.
        if (NeedTimeLabelOffset == 2)
        {
            MoneyChangeEvent evt = Manager.Events.MoneyChangeEvent;
            evt.SourceCard = null;
            evt.ChangeValue = 1;
            evt.Source = "[TimeScale]时间刻度奖励";
            EventManager.Broadcast(evt);
        }
        else if (NeedTimeLabelOffset == 1)
        {
            LandManager.instance.RandomGrow(2);
        }
        else if (NeedTimeLabelOffset == 0)
        {
            LandManager.instance.AllGrow(1);
        }
    }

    /// <summary>
    /// Clears haveAwarded so the next move out can grant again, and tweens _GreyscaleBlend back to
    /// 0.49 over 0.5 seconds.
    /// </summary>
    [Button("Back")]
    public void MoveBack()
    {
        //如果已经在正常图层，则不执行
        if (!_isOut)
        {
            return;
        }
        _isOut=false;
        tempMat.EnableKeyword("HSV_ON");
        haveAwarded = false;
        _animator.Play("In");
        if (TweenerMat != null && TweenerMat.IsActive())
        {
            TweenerMat.Kill();
        }
        TweenerMat = tempMat.DOFloat(0.49f, "_GreyscaleBlend", 0.5f);
    }

    [Button("SetOutPos")]
    public void SetOutPos()
    {
        OutPos = transform.localPosition;
    }

    [Button("SetOriginPos")]
    public void SetOriginPos()
    {
        _originPos = transform.localPosition;
    }


    /// <summary>
    /// IsUpgrade follows the active flag, so SetState(false) also stops Award from granting.
    /// </summary>
    public void SetState(bool active)
    {
        Explain.SetActive(active);
        this.IsUpgrade = active;
        for (int i = 0; i < ActiveGOs.Length; i++)
        {
            ActiveGOs[i].SetActive(active);
        }
        for (int i = 0; i < DisactiveGOs.Length; i++)
        {
            DisactiveGOs[i].SetActive(!active);
        }
    }

    /// <summary>
    /// Adds num to the year or round count and then re-checks. Any other unit string adds nothing
    /// but still triggers the re-check.
    /// </summary>
    public void Forbid(int num, string unit)
    {
        if (unit == "Year")
        {
            ForbidYears += num;
        }
        else if (unit == "Round")
        {
            ForbidRounds += num;
        }
        CheckForbid();
    }
    private void CheckForbid()
    {
        // The marker stays forbidden while either count is above zero; for example, 0 years and 2
        // rounds stays forbidden until two more RoundEnd events.
        if (ForbidYears > 0 || ForbidRounds > 0)
        {
            ForbidSignal.SetActive(true);
            isForbidden = true;
        }
        else
        {
            ForbidSignal.SetActive(false);
            isForbidden = false;
        }
    }

    public void OnYearEnd(Manager.YearEnd evt)
    {
        // Counts stop at zero, so an end event with a count already at zero leaves the state
        // unchanged.
        if (ForbidYears <= 0)
        {
            return;
        }
        ForbidYears--;
        CheckForbid();
    }

    public void OnRoundEnd(Manager.RoundEnd evt)
    {
        if (ForbidRounds <= 0)
        {
            return;
        }
        ForbidRounds--;
        CheckForbid();
    }
}
