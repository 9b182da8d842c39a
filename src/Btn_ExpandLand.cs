/*
 * Runs a land-expansion purchase button. When its appear animation ends, it reads the current
 * expansion cost from LandManager and slides the price tag out. A click with too little money
 * shows a fading warning, shakes the button and plays an error sound. Otherwise it broadcasts a
 * money deduction, starts the expansion, slides the price back in and greys the button.
 * SetDisappear restores the price position, interactivity and title so the cycle can repeat.
 */
using DG.Tweening;
using Manager;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class Btn_ExpandLand : Display_Btn_ScaleAppear, IPointerEnterHandler
{
    public Transform Price;
    public float InX;
    public float OutX;
    public TextMeshProUGUI TMP_Price;
    private int _price;
    public FMODUnity.StudioEventEmitter SFX_Enter;
    public FMODUnity.StudioEventEmitter SFX_Click;
    public CanvasGroup NotEnoughMoney;

    private Tweener tweener_NotEnoughMoney;

    [Header("不可交互时应该变灰的物件")]
    public Image BG;
    public TextMeshProUGUI TMP_Title;
    public Material Mat_Gray;

    public override void Start()
    {
        base.Start();
        // The cost is fetched on each appear, so _price holds the value at show time rather than
        // at click time.
        OnAppearComplete += PriceOut;
        
        button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        if(GameFlowManager.instance.Money < _price)
        {
            NotEnoughMoney.gameObject.SetActive(true);
            NotEnoughMoney.alpha = 1;
            // Killing the running fade lets repeated clicks restart the one-second hold, so an
            // older tween's OnComplete cannot hide the warning that was just shown.
            if(tweener_NotEnoughMoney != null && tweener_NotEnoughMoney.IsActive())
            {
                tweener_NotEnoughMoney.Kill(false);
            }
            tweener_NotEnoughMoney = NotEnoughMoney.DOFade(0,0.5f).SetDelay(1).OnComplete(() => NotEnoughMoney.gameObject.SetActive(false));
            GetComponent<MMPositionShaker>().Play();
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Btn_Error");
            return;
        }

        MoneyChangeEvent MoneyEvent = Events.MoneyChangeEvent;
        MoneyEvent.SourceCard = null;
        // The negative value makes the broadcast a deduction of the current price.
        MoneyEvent.ChangeValue = -_price;
        MoneyEvent.Source = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Shop-Tip-Shovel");
        EventManager.Broadcast(MoneyEvent);

        LandManager.instance.BeginExpand(true);

        Price.DOLocalMoveX(InX, Duration).SetEase(Ease.OutSine);
        TMP_Title.text = TMP_Title.text.Replace("(1)","(0)");
        SetInteract(false);
    }

    public override void SetDisappear()
    {
        base.SetDisappear();
        Price.localPosition = new Vector3(InX, Price.localPosition.y, Price.localPosition.z);
        SetInteract(true);
        TMP_Title.text = TMP_Title.text.Replace("(0)","(1)");
    }

    private void PriceSet()
    {
        _price = LandManager.instance.GetNowExpandLandCost();
        TMP_Price.text = _price.ToString() + "<sprite=0>";
    }

    private void PriceOut()
    {
        PriceSet();
        Price.DOLocalMoveX(OutX, Duration).SetEase(Ease.OutSine);
    }

    private void SetInteract(bool active)
    {
        button.interactable = active;
        // A null material brings back the Image's default look, undoing the grey.
        BG.material = active ? null : Mat_Gray;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // A greyed-out button stays silent on hover.
        if (button.interactable)
        {
            SFX_Enter.Play();
        }
    }
}
