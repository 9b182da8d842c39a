/*
 * Shows one slot of the scratch card either as an amount or, when the amount is 0, as an icon, and
 * on counting plays its feedback and a pooled money popup. Money holds the slot's paid amount.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.Feedbacks;

public class Scratch_Icon : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI TMP_Coin;

    public int Money;

    public MMF_Player MMF;

    public void SetData(int coin, Sprite sprite)
    {
        // A zero amount hides the text and shows the given sprite. Any other amount hides the icon
        // and shows the amount text.
        if (coin  == 0)
        {
            TMP_Coin.gameObject.SetActive(false);
            Icon.gameObject.SetActive(true);
            Icon.sprite = sprite;
            Money = 0;
        }
        else
        {
            TMP_Coin.gameObject.SetActive(true);
            Icon.gameObject.SetActive(false);
            TMP_Coin.text = "<sprite=0>" + coin.ToString(); //"＄"
            Money = coin;
        }

        // Stops feedback still running from the previous round.
        if(MMF.IsPlaying)
        {
            MMF.StopFeedbacks();
        }
    }


    public void CountCoin()
    {
        // Empty slots play no feedback and show no popup.
        if (Money == 0)
        {
            return;
        }
        MMF.PlayFeedbacks();
        var display = DisplayMoneyPool.instance.GetDerivativeFromPool();
        display.InitAppear(transform.position);
        display.UpdateText(Money);

    }

}
