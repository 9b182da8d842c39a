/*
 * Collects unlocked items and shows them in a panel at the end of a run. Awake resolves the
 * localized type prefixes and creates the unit list; after that, AddUnlockUnit creates each entry
 * hidden under Parent. Display runs at most once. With no entries it only shows Summary_Main's
 * confirm button. Otherwise it tells Summary_Main it is displaying, scales in the frame and title,
 * staggers each unit's pop-in, and shows the confirm button at the end.
 */
using DG.Tweening;
using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;

public class Summary_Unlock : MonoBehaviour
{
    public Summary_UnlockUnit Prefab;
    public Transform Parent;
    public List<LocalizedString> LocalStr_UnlockTypePrefix;
    /// <summary>
    /// Filled once in Awake. It is indexed by the UnlockType's integer value, the same way Colors
    /// is, so both lists need an entry for every type that gets added.
    /// </summary>
    private List<string> Str_UnlockTypePrefix;
    public List<Color> Colors;

    private List<Summary_UnlockUnit> AllUnlockUnits;


    [Header("引用")]
    public Transform Frame;
    public Transform Title;
    public float Duration_Frame;
    public float Duration_Title;
    public float Delay_RankUnitInterval;

    Sequence seq;

    private bool hasDisplay = false;
    void Awake()
    {
        Init();
    }

    private void Init()
    {
        GetLocalization();
        AllUnlockUnits = new List<Summary_UnlockUnit>();
    }

    private void GetLocalization()
    {
        Str_UnlockTypePrefix = new List<string>();
        foreach (var str in LocalStr_UnlockTypePrefix)
        {
            Str_UnlockTypePrefix.Add(str.GetLocalizedString());
        }
    }

    public void AddUnlockUnit(UnlockType type, string content)
    {
        var unlock = Instantiate(Prefab, Parent);
        // A type whose value is 2 takes Colors[2] and Str_UnlockTypePrefix[2].
        int Id = (int)type;
        unlock.SetData(type, Colors[Id], Str_UnlockTypePrefix[Id], content);
        unlock.gameObject.SetActive(false);
        AllUnlockUnits.Add(unlock);
    }

    public void InitAni(){
        Frame.localScale = new Vector3(1, 0, 1);
        Title.localScale = new Vector3(1, 0, 1);
    }

    public void Display(float delay = 0)
    {
        // Only the first call does anything; the flag is never reset here, so units added later
        // are not shown by a second call.
        if (hasDisplay) {
            return;
        }
        hasDisplay = true;
        // With nothing unlocked, the panel animation and the UnlockDisplay notice are skipped and
        // the confirm button appears at once.
        if (AllUnlockUnits.Count <= 0) 
        {
            Summary_Main.instance.Btn_Confirm.gameObject.SetActive(true);
            return;
        }
        Summary_Main.instance.UnlockDisplay();
        if (seq != null && seq.IsActive()) {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        seq.AppendInterval(delay);
        seq.Append(Frame.DOScale(Vector3.one, Duration_Frame).SetEase(Ease.OutBack));
        seq.JoinCallback(() => FMODUnity.RuntimeManager.PlayOneShot("event:/Summary/Outline"));
        seq.Append(Title.DOScale(Vector3.one, Duration_Title));
        // Each unit schedules its own delay, while seq waits the same interval per unit, so the
        // confirm callback comes after the last unit starts. For example, three units with a 0.2
        // interval add 0.6 after the title.
        delay += Duration_Frame + Duration_Title;
        foreach (var unlock in AllUnlockUnits)
        {
            unlock.Display(delay);
            delay += Delay_RankUnitInterval;
            seq.AppendInterval(Delay_RankUnitInterval);
        }
        seq.AppendCallback(()=> {
            Summary_Main.instance.Btn_Confirm.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Completing seq also fires its pending callback, so the confirm button appears at once.
    /// </summary>
    public void CompleteAni(){
        if (seq != null && seq.IsActive())
        {
            seq.Complete();
        }
        foreach (var unlock in AllUnlockUnits)
        {
            unlock.CompleteAni();
        }
    }

    /// <summary>
    /// Removes Card and Pendant entries, walking backward so that RemoveAt does not shift entries
    /// not yet visited. Each removed entry is passed to Destroy.
    /// </summary>
    public void Clear()
    {
        for (int i = AllUnlockUnits.Count -1; i >= 0; i--)
        {
            if (AllUnlockUnits[i].unlockType == UnlockType.Card || AllUnlockUnits[i].unlockType == UnlockType.Pendant)
            {
                Destroy(AllUnlockUnits[i]);
                AllUnlockUnits.RemoveAt(i);
            }
        }
    }
}
