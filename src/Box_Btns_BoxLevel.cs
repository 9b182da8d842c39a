/*
 * Highlights the chosen box-level button and animates the three buttons in or out by scaling them
 * on X with a DOTween sequence. Init resets them to hidden with nothing highlighted, and a hide
 * deactivates the object when its sequence completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class Box_Btns_BoxLevel : MonoBehaviour
{
    public Color ActiveColor;
    public Color InactiveColor;
    public List<Image> BtnsImage;

    public int lastIndex;

    public void Init()
    {
        lastIndex = -1;
        foreach (var b in BtnsImage)
            b.color = InactiveColor;
        gameObject.SetActive(false);
    }
    public void SetIndex(int i)
    {
        if (lastIndex >= 0)
            BtnsImage[lastIndex].color = InactiveColor;
        BtnsImage[i].color = ActiveColor;
        lastIndex = i;
    }

    private Sequence seq;
    private bool seqHides;
    public float duration;
    public void SetState(bool isShow, float delay = 0)
    {
        // Skips calls that match the current visibility. The exception is showing while a hide
        // sequence is still running, when the object is active but about to be switched off.
        if (gameObject.activeInHierarchy == isShow && !(isShow && seqHides && seq != null && seq.IsActive()))
            return;
        if (isShow)
            gameObject.SetActive(true);
        if (seq != null && seq.IsActive())
            seq.Kill();
        int scaleIndex = isShow ? 1 : 0;
        // Scale X starts at 0 to grow in or at 1 to shrink out. After the delay the sequence
        // tweens BtnsImage 0 to 2, so the list needs at least three images.
        foreach (var a in BtnsImage)
            a.transform.localScale = new Vector3(1 - scaleIndex, 1, 1);
        seq = DOTween.Sequence();
        seqHides = !isShow;
        seq.AppendInterval(delay);
        seq.Append(BtnsImage[0].transform.DOScaleX(scaleIndex, duration));
        seq.Join(BtnsImage[1].transform.DOScaleX(scaleIndex, duration));
        seq.Join(BtnsImage[2].transform.DOScaleX(scaleIndex, duration));
        if (!isShow)
            seq.OnComplete(() => { gameObject.SetActive(false); });
    }
}
