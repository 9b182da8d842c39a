/*
 * Shop item that buys the next land expansion. Its price follows LandManager's current expansion
 * cost times the shop discount, and it hides itself with Price -1 once no expansion is left.
 * Hovering shows an explanation, and staying for hoverTime seconds asks the shared shop to change
 * the frog state to LandHover once per hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;
using FMODUnity;
using FMOD.Studio;

public class Shop_Commodity_Shovel : Shop_Commodity
{
    public GameObject Explain;
    [SerializeField] private float hoverTime = 0.5f;  // 停顿判定时间
    private Coroutine hoverCoroutine;
    private bool frogStateChanged = false;  // 记录是否已经更改青蛙状态
    
    public override void Start()
    {
        base.Start();
        UpdatePrice();
    }

    private void OnEnable()
    {
        UpdatePrice();
    }

    public override void Purchase()
    {
        if (!LandManager.instance.CanExpandLand || GameFlowManager.instance.Money < Price || !Shop_SharedItem.instance.CanInteract)
            return;

        base.Purchase();
        // Refreshes afterward so the label shows the next expansion's cost, or sold out.
        LandManager.instance.BeginExpand(true);
        UpdatePrice();
    }

    public override void UpdatePrice()
    {
        if (!LandManager.instance.CanExpandLand)
        {
            TMP_Price.text = "<size=90>"+ Shop_SharedItem.instance.Str_SoldOut +"</size>";
            rectTransform.gameObject.SetActive(false);
            // -1 marks sold out; OnPointerEnter checks it to skip the explanation and the sound.
            Price = -1;
            return;
        }
        rectTransform.gameObject.SetActive(true);
        // The cast truncates: a cost of 150 with Discount 0.85 gives 127.5, shown as 127.
        Price = (int)(LandManager.instance.GetNowExpandLandCost() * Shop_SharedItem.instance.Discount) ;
        TMP_Price.text = "<sprite=0>" + Price.ToString();
    }

    public override void SetPrice()
    {
        UpdatePrice();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // 在悬浮时启动定时器
        if (hoverCoroutine == null)
        {
            // Only one timer runs at a time; a second enter while one is pending does not restart
            // it.
            hoverCoroutine = StartCoroutine(HoverTimer());
        }
        if (Price != -1)
        {
            Explain.SetActive(true);
            RuntimeManager.PlayOneShot("event:/Shop/Shovel_Hover");
        }
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        //悬浮就会有东西
        if (Explain.activeSelf)
        {
            Explain.SetActive(false);
        }

        // 当鼠标离开时，停止定时器
        if (hoverCoroutine != null)
        {
            // Stopping before the wait ends means a short hover never changes the frog state.
            StopCoroutine(hoverCoroutine);
            hoverCoroutine = null;
        }

        // 重置状态，这样下次悬浮时可以重新触发
        frogStateChanged = false;

        base.OnPointerExit(eventData);
    }

    // 悬浮计时器协程
    private IEnumerator HoverTimer()
    {
        frogStateChanged = false;//防止无法悬浮
        // 等待指定的停顿时间
        yield return new WaitForSeconds(hoverTime);

        // 如果鼠标仍然在物体上悬浮（协程没有被停止）
        // 并且还没有更改过青蛙状态
        if (!frogStateChanged)
        {
            Shop_SharedItem.instance.ChangeFrogState("LandHover", true);
            frogStateChanged = true;  // 标记为已更改状态
        }

        // 协程结束
        hoverCoroutine = null;
    }
}
