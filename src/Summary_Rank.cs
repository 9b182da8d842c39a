/*
 * Shows two ranked lists of name and amount entries, one for cards and one for pendants, as a
 * staged panel animation. SetData fills the pre-placed rank slots and hides the ones left over.
 * Init collapses the frame and title vertically and resets every slot; this is the state Display
 * animates from. Display scales in the frame and then the title, then starts each slot's own
 * reveal at a staggered time. CompleteAni jumps the panel sequence and every slot to its end
 * state.
 */
using DG.Tweening;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class Summary_Rank : MonoBehaviour
{
    [Header("排名")]
    public List<Summary_RankUnit> CardRanks;
    [Header("排名")]
    public List<Summary_RankUnit> PendantRanks;
    [Header("引用")]
    public Transform Frame;
    public Transform Title;
    public float Duration_Frame;
    public float Duration_Title;
    public float Delay_RankUnitInterval;
    Sequence seq;
    public void CompleteAni(){
        if (seq != null && seq.IsActive())
        {
            seq.Complete();
        }
        foreach (var unit in CardRanks)
        {
            unit.CompleteAni();
        }
        foreach (var unit in PendantRanks)
        {
            unit.CompleteAni();
        }
    }

    /// <summary>
    /// Each list needs at least as many slots as entries, or the indexing throws. Slots from the
    /// entry count up to index 2 are hidden; for example, 1 card hides card slots 1 and 2. Slots
    /// past index 2 are left untouched.
    /// </summary>
    public void SetData(List<KeyValuePair<string, int>> cards, List<KeyValuePair<string, int>> pendants) {
        for (int i = 0; i < cards.Count; i++)
        {
            CardRanks[i].SetData(cards[i].Key, cards[i].Value);
        }
        for (int i = 0; i < pendants.Count; i++)
        {
            PendantRanks[i].SetData(pendants[i].Key, pendants[i].Value);
        }
        for (int i = cards.Count; i < 3; i++)
        {
            CardRanks[i].gameObject.SetActive(false);
        }
        for (int i = pendants.Count; i < 3; i++)
        {
            PendantRanks[i].gameObject.SetActive(false);
        }
    }

    [Button]
    public void Init() {
        Frame.localScale = new Vector3(1, 0, 1);
        Title.localScale = new Vector3(1, 0, 1);
        foreach (var unit in CardRanks)
        {
            unit.InitDisplay();
        }
        foreach (var unit in PendantRanks)
        {
            unit.InitDisplay();
        }
    }

    [Button]
    public void Display(float delay = 0) {
        if (seq != null && seq.IsActive()) {
            seq.Kill();
        }
        seq = DOTween.Sequence();
        seq.AppendInterval(delay);
        seq.Append(Frame.DOScale(Vector3.one, Duration_Frame).SetEase(Ease.OutBack));
        seq.JoinCallback(() => FMODUnity.RuntimeManager.PlayOneShot("event:/Summary/Outline"));
        seq.Append(Title.DOScale(Vector3.one, Duration_Title));
        // Slot start times are plain numbers, so each slot runs its own tweens outside seq, and
        // killing seq does not stop them. With delay 0, frame 0.3, title 0.2 and interval 0.1,
        // card slots start at 0.5, 0.6 and 0.7, and pendant slots continue from 0.8. A hidden slot
        // skips its animation but still uses up its interval, leaving a gap.
        delay += Duration_Frame + Duration_Title;
        foreach (var unit in CardRanks)
        {
            unit.Display(delay);
            delay += Delay_RankUnitInterval;
        }
        foreach (var unit in PendantRanks)
        {
            unit.Display(delay);
            delay += Delay_RankUnitInterval;
        }
    }
}
