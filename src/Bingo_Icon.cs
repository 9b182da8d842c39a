/*
 * Shows one cell of the bingo card: SetData puts the cell's sprite on both the face and mask
 * images and writes its amount, and CountCoin plays the count feedback and shows a pooled money
 * popup at the cell.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.Feedbacks;

public class Bingo_Icon : MonoBehaviour
{
    public Image Image;
    public Image MaskImage; //遮罩图片

    public int Money;
    public TextMeshProUGUI TMP_Coin;

    public MMF_Player MMF;

    public void SetData(Sprite sprite,int coin)
    {
        Money = coin;
        Image.sprite = sprite;
        MaskImage.sprite = sprite;

        TMP_Coin.text = "<sprite=0>" + coin.ToString(); //"＄"

        // Stops feedback still running from the previous round before the cell is reused.
        if(MMF != null && MMF.IsPlaying)
        {
            MMF.StopFeedbacks();
        }
    }

    public void CountCoin()
    {
        MMF.PlayFeedbacks();
        var display = DisplayMoneyPool.instance.GetDerivativeFromPool();
        display.InitAppear(transform.position);
        display.UpdateText(Money);
    }
}
