/*
 * One grid cell of the sell map, which may hold a card. Init places the cell from its coordinate,
 * resets colours and sets scale to zero. After a delay that grows with distance from the origin,
 * it bounces the cell up to scale 1.5, so the grid appears as an outward wave. Mouse events toggle
 * the sell selection with SellManager and fade the detail page in and out. DestroyLand fades the
 * cell out and returns it to SellManager's pool; DestroyItem only empties it.
 */
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class Sell_LandItem : MonoBehaviour
{
    public CardInfo Card;

    [Tooltip("坐标")]
    public Vector2Int Coordinate;

    public bool IsWaitForSell = false;

    public bool HaveItem => Card != null;

    /// <summary>
    /// Same sellability rule as the bag rows; it dereferences Card, so it is checked only after
    /// HaveItem.
    /// </summary>
    private bool CanSell => (!Card.IsOriginCard || GameFlowManager.instance.isEndlessMode)&& !Card.CannotSell;

    public int PosScale;
    public Vector2Int OriginPos;
    [Header("引用")]
    public SpriteRenderer LandRenderer;
    public CanvasGroup canvasGroup;
    public Canvas Canvas;
    public Disp_LandItem_DetailPage DetailPage;

    public GameObject Item;
    public TextMeshProUGUI TMP_Price;
    public GameObject GO_TextCannotSell;


    [Header("物品显示引用")]
    public GameObject Lable_WaitForSell;
    public Image Picture;
    public SpriteRenderer Picture_Sprite;

    public RectTransform Shadow;
    private Tweener tweener_Scale;
    private Sequence seq_Alpha;

    public void Init(Vector2Int coordinate, CardInfo card = null)
    {
        Coordinate = coordinate;

        // Row x runs downward and column y to the right: coordinate (2,3) with PosScale 100 lands
        // at OriginPos + (300, -200).
        transform.localPosition = new Vector3(OriginPos.x + coordinate.y * PosScale, OriginPos.y + -coordinate.x * PosScale, 0);
        Card = card;
        // Lower rows draw on top: row 2 gets order 214, above row 1 at 213.
        LandRenderer.sortingOrder = 212+Coordinate.x; // 越往下显示越上面 

        if (HaveItem)
        {
            Item.SetActive(true);
            UpdateItemView();
        }
        else
        {
            Item.SetActive(false);
        }

        transform.localScale = Vector3.zero;
        Picture_Sprite.color = new Color(1, 1, 1, 1);
        LandRenderer.color = new Color(1, 1, 1, 1);
        canvasGroup.alpha = 1;

        // The delay is 0.1 s per step of Manhattan distance: coordinate (2,-3) waits 0.5 s.
        DOVirtual.DelayedCall(0.1F * ( Mathf.Abs(coordinate.y) + Mathf.Abs(coordinate.x)),()=> {
            if (tweener_Scale != null && tweener_Scale.IsActive()) tweener_Scale.Kill();
            tweener_Scale = transform.DOScale(1.5f, 0.7f).SetEase(Ease.OutBounce);
        });

        // Clears any selection left from pooled reuse; ChangeSellState skips cells without an
        // item.
        ChangeSellState(false);
    }

    public void UpdateItemView()
    {
        GO_TextCannotSell.SetActive(!CanSell);
        TMP_Price.gameObject.SetActive(CanSell);
        if(CanSell)
        {
            // <sprite=0> is TextMeshPro's inline sprite tag, placing sprite 0 of the assigned
            // sprite asset before the price.
            TMP_Price.text = "<sprite=0>" + Card.SellPrice.ToString();
        }
        DetailPage.UpdateView(Card, false);
        Picture.sprite = ImageManager.instance.GetPictureByID(Card.ID);
        Picture_Sprite.sprite = Picture.sprite;
        Picture.SetNativeSize();
        // The shadow width follows the picture's native width divided by 2.4; its height is kept.
        Shadow.sizeDelta = new Vector2(Picture.GetComponent<RectTransform>().sizeDelta.x / 2.4f, Shadow.sizeDelta.y);
    }


    /// <summary>
    /// 鼠标点击改变可出售状态
    /// </summary>
    public void OnMouseDown()
    {
        OnClick();
    }
    public void OnMouseEnter()
    {
        OnEnter();
    }
    public void OnMouseExit()
    {
        OnExit();
    }


    public void OnClick()
    {
        if (!HaveItem || !CanSell) return;
        RuntimeManager.PlayOneShot("event:/SellPage/SellPage_Item_Choose");
        if (IsWaitForSell)
        {
            ChangeSellState(false);
            SellManager.instance.RemoveSellWaitCard(Card, true);
        }
        else
        {
            ChangeSellState(true);
            // Land cells register by grid coordinate, whereas bag rows register by index.
            SellManager.instance.AddSellWaitCard(Card, Coordinate);
        }
        UpdateSellDisplay();
    }
    private void OnEnter()
    {
        if (!HaveItem)
            return;
 
        DetailPage.ChangeAlpha(1f, 0.2f, Canvas, 200); 
    }
    private void OnExit()
    {
        if (!HaveItem)
            return;

        DetailPage.ChangeAlpha(0f, 0.2f, Canvas, 200);
    }
    public void ChangeSellState(bool sellState)
    {
        if (IsWaitForSell == sellState || !HaveItem)
            return;
        IsWaitForSell = sellState;
        UpdateSellDisplay();
    }

    private void UpdateSellDisplay()
    {
        Lable_WaitForSell.SetActive(IsWaitForSell);
    }


    public void DestroyLand()
    {
        if (seq_Alpha != null && seq_Alpha.IsActive()) seq_Alpha.Kill();
        float duration = .7f;
        seq_Alpha = DOTween.Sequence();
        seq_Alpha.Append(canvasGroup.DOFade(0f, duration));
        seq_Alpha.Join(LandRenderer.DOFade(0f, duration));
        seq_Alpha.Join(Picture_Sprite.DOFade(0f, duration));
        // The cell returns to the pool only after all three 0.7 s fades finish.
        seq_Alpha.OnComplete(() => { SellManager.instance.ReturnLandItemToPool(this); } );
    }
    public void DestroyItem()
    {
        // Empties the cell without fading or pooling it; HaveItem turns false, so later clicks and
        // hovers are ignored.
        Item.SetActive(false);
        Card = null;
    }
}
