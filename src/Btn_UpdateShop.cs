/*
 * Runs the shop's paid refresh button, whose price grows with each refresh bought during one shop
 * visit. Init resets the refresh count and recomputes the starting price, then shows it through
 * SetPrice. Purchase rejects the click if money is short, refreshes the shop data and broadcasts a
 * negative money change. It then counts the refresh and recomputes the price for the next one.
 * Hovering shows the Explain panel.
 */
using DG.Tweening;
using FMODUnity;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using MoreMountains.Feedbacks;

public class Btn_UpdateShop : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Transform Circle;
    public TextMeshProUGUI TMP_Price;
    public GameObject Explain;
    public int BeginPrice;

    public StudioEventEmitter SFX_Update;

    private int _price;
    /// <summary>
    /// Refreshes bought since the last Init; 0 selects the starting price, higher values the
    /// exponential formula.
    /// </summary>
    private int _times; //升级购买几次

    private Sequence seq;
    private Sequence seq_rotate;
    private Animator animator;

    private void Start()
    {
        animator = GetComponent<Animator>();
        // Stage multiplier is clamped to 1–3, e.g. GameStage 0 gives ×1 and GameStage 5 gives ×3
        // the refresh interval.
        BeginPrice = Shop_SharedItem.instance.RefreshPriceInterval * Mathf.Clamp(GameFlowManager.instance.GameStage + 1,1,3);
    }

    public void Init()
    {
        _times = 0;
        
        BeginPrice = Shop_SharedItem.instance.RefreshPriceInterval * Mathf.Clamp(GameFlowManager.instance.GameStage + 1,1,3);
        SetPrice();
    }

    int GetNowPrice()
    {
        if (_times == 0)
        {
            // The first refresh costs BeginPrice only while FirstRefreshFree is 0; any other value
            // makes it free.
            if (Shop_SharedItem.instance.FirstRefreshFree == 0)
                return BeginPrice;
            return 0;

        }
        // Price is 3^((times+1)×1.3) times Discount, e.g. times 1 gives 3^2.6 ≈ 17.4 and times 2
        // gives 3^3.9 ≈ 72.6 before discount and rounding.
        return Common.CommonFunc.RoundToInt(Mathf.Pow(3, ((_times + 1) * 1.3f)) * Shop_SharedItem.instance.Discount);
    }

    public void SetPrice()
    {
        _price = GetNowPrice();
        TMP_Price.text = "-" + _price;
    }


    public void Purchase()
    {
        // The money check applies only to a positive price, so a free refresh goes through even
        // with no money.
        if ((GameFlowManager.instance.Money < _price && _price > 0))
        {
            Shop_SharedItem.instance.ChangeFrogState("CannotAfford");
            GetComponent<MMPositionShaker>().Play();
            RuntimeManager.PlayOneShot("event:/UI/Btn_Error");
            return;
        }

        if (Shop_SharedItem.instance.isMovePendant)
        {
            return;
        }

        SFX_Update.Play();

        // Shop data is refreshed before the money change is broadcast; listeners see the new stock
        // already in place.
        Shop_SharedItem.instance.UpdateShopData();

        var evt = Events.MoneyChangeEvent;
        evt.SourceCard = null;
        evt.ChangeValue = -_price;
        evt.Source = "Shop Update";
        EventManager.Broadcast(evt);
        Shop_SharedItem.instance.AddTurnover(_price);
        if (SteamIntegration.instance != null)
        {
            SteamIntegration.instance.AddStat("ShopCost", _price);
        }
        // The count is raised before SetPrice so the label shows the cost of the next refresh, not
        // the one just paid.
        _times++;
        SetPrice();
        
        animator.Play("Rotate",0,0f);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Explain.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Explain.SetActive(false);
    }
}
