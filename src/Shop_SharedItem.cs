/*
 * Shop-wide singleton holding prices, turnover, the interaction lock, the frog and the refresh
 * animation. UpdateShopData copies the pendants and cards on display onto a second set of slots,
 * or marks them sold out, then snaps both containers into place. It then has Shop_Generate restock
 * the first set and slides the old set out and the new one in, keeping CanInteract false until the
 * tween sequence completes. Prices grow with the game stage and the endless stage, and RandomFree
 * makes a set number of random priced commodities free.
 */
using Common;
using DG.Tweening;
using NaughtyAttributes;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public class Shop_SharedItem : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts may use it only after this object has woken up. If several
    /// copies exist, the last one to wake is kept.
    /// </summary>
    public static Shop_SharedItem instance;

    public float Duration_Move = 0.5f;
    public float Duration_MoveIn = 0.5f;

    public bool CanInteract = true; // 主要是挂件使用后不可以点击购买

    public GameObject BlackBG;
    public Shop_Generate Shop_Generate;
    bool isUpdate = false;
    public Box_AwardDetail Detail;

    [Header("刷新 挂件移动")]
    public RectTransform Pendants;
    public RectTransform Pendants2;
    public List<Shop_Commodity_Pendant> PendantsList1;
    public List<Shop_Commodity_Pendant> PendantsList2;
    public float PendantsMoveY;
    public Vector2 PendantsNewPos;
    public Vector2 PendantsOriginPos;
    Sequence seq;

    [Header("刷新 卡牌移动")]
    public RectTransform Cards;
    public RectTransform Cards2;
    public List<Shop_Commodity_Card> CardList1;
    public List<Shop_Commodity_Card> CardList2;
    public float CardsMoveY;
    public Vector2 CardsNewPos;
    public Vector2 CardsOriginPos;

    [Header("价格")]
    public int[] CardPackPrice;
    public int[] PendantPrice;
    public int RefreshPriceInterval;
    public int HealthPrice;
    public int HealthPricePlusInterval;

    public string Str_SoldOut;
    public LocalizedString LocalizedStr_SoldOut; // 售光

    [Header("青蛙")]
    public Frog_InteractHandler Frog;
    public bool needFrog;

    [Header("营业额")]
    public int NowTurnOver;
    public TextMeshProUGUI TMP_Turnover;
    Tweener tweener;

    [Header("打折与刷新")]
    public int FirstRefreshFree;
    public int BuyFree;
    public List<Shop_Commodity> Commodities;
    public Shop_Commodity_Shovel Shovel;
    public Btn_UpdateShop Btn_UpdateShop;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Frog.Init();

        Str_SoldOut = LocalizedStr_SoldOut.GetLocalizedString();
    }

    public void Close()
    {
        BlackBG.SetActive(false);
    }

    public void DetailAppear(Vector3 position, BoxAwardType type, int num)
    {
        Detail.SetData(position, type, num);
    }

    public void DetailDisappear()
    {
        Detail.Disappear();
    }

    /// <summary>
    /// True while the refresh slide sequence is still running.
    /// </summary>
    public bool isMovePendant => seq != null && seq.IsActive();

    public bool NeedSwing = true;

    [Button]
    public void UpdateShopData()
    {
        CanInteract = false;

        int i = 0;

        // The second list must be at least as long as the first, because both are walked with the
        // same index.
        foreach (var data in PendantsList1)
        {
            if (data.IsPurchased)
            {
                PendantsList2[i].DisplaySellOut();
            }
            else
            {
                PendantsList2[i].SetPendant(data.Pendant, true);
            }
            ++i;
        }

        i = 0;

        foreach (var data in CardList1)
        {
            if (data.IsPurchased)
            {
                CardList2[i].DisplaySellOut();
            }
            else
            {
                CardList2[i].SetCard(data.Card, true);
            }
            ++i;
        }

        // The first container is moved to its start position for sliding in, and the copy is
        // placed at the resting position so it stands in for the old stock.
        Pendants.anchoredPosition = PendantsNewPos;
        Pendants2.anchoredPosition = PendantsOriginPos;
        Cards.anchoredPosition = CardsNewPos;
        Cards2.anchoredPosition = CardsOriginPos;

        Shop_Generate.RefreshShop();

        seq = DOTween.Sequence();
        // The copy slides on Y over Duration_Move, and the new stock starts sliding in a third of
        // the way through. Example: with 0.5 and 0.5, the new stock moves in from about 0.167 s to
        // 0.667 s.
        seq.Append(Pendants2.DOAnchorPosY(PendantsMoveY, Duration_Move));
        seq.Join(Cards2.DOAnchorPosY(CardsMoveY, Duration_Move));
        seq.Insert(Duration_Move / 3, Pendants.DOAnchorPos(PendantsOriginPos, Duration_MoveIn));
        seq.Insert(Duration_Move / 3, Cards.DOAnchorPos(CardsOriginPos, Duration_MoveIn));
        seq.OnComplete(() => CanInteract = true);
    }

    public int EndlessStageMultiplier => GameFlowManager.instance.EndlessStage;
    /// <summary>
    /// GameStage plus 1 plus EndlessStage. For example, stage 2 with endless stage 0 gives a
    /// multiplier of 3.
    /// </summary>
    private float priceMultiplier => GameFlowManager.instance.GameStage * 1f + 1 + EndlessStageMultiplier;

    public float SellMultiplier = 0.8f;
    public float Discount = 1;

    /// <summary>
    /// A level at or below 0 returns 1. Otherwise the base price is multiplied and floored, and a
    /// sell price is 80% of that, truncated and kept at least 1. Example: base 10 at multiplier 3
    /// gives 30, or 24 when selling. Discount is not applied here.
    /// </summary>
    public int GetCardPackPrice(int level, bool forSell = false)
    {
        if (level <= 0)
        {
            return 1;
        }
        int price = Mathf.FloorToInt(CardPackPrice[level - 1] * priceMultiplier);
        if (forSell)
        {
            price = Mathf.Clamp((int)(price * SellMultiplier), 1, int.MaxValue);
        }
        return price;
    }

    /// <summary>
    /// Reads the CardPackPrice table, like the pack price. Discount is applied last, after the
    /// clamp, and the result is truncated.
    /// </summary>
    public int GetCardPrice(int level, bool forSell = false)
    {
        if (level <= 0)
        {
            return 1;
        }
        int price = Mathf.FloorToInt(CardPackPrice[level - 1] * priceMultiplier);
        if (forSell)
        {
            price = Mathf.Clamp((int)(price * SellMultiplier), 1, int.MaxValue);
        }
        return (int)(price * Discount);
    }

    public int GetPendantPrice(int level, bool forSell = false)
    {
        if (level <= 0)
        {
            return 1;
        }
        int price = Mathf.FloorToInt(PendantPrice[level - 1] * priceMultiplier);
        if (forSell)
        {
            price = Mathf.Clamp((int)(price * SellMultiplier), 1, int.MaxValue);
        }
        return (int)(price * Discount);
    }

    public void ChangeFrogState(string id, bool needCheck = true)
    {
        if (!needFrog) return;

        Frog.HandleFrogState(id, needCheck);
    }

    /// <summary>
    /// A zero amount is ignored. Only positive amounts show a "-N" label, which fades out over 0.2
    /// s after a 1 s delay. Any running fade is killed first so the new label starts fully visible.
    /// </summary>
    public void AddTurnover(int money)
    {
        if (money == 0) return;

        NowTurnOver += money;
        UpdateTurnover();

        if (money > 0)
        {
            TMP_Turnover.alpha = 1;
            TMP_Turnover.text = string.Format("-{0}", money);
            if (tweener != null && tweener.IsActive())
            {
                tweener.Kill();
            }
            tweener = TMP_Turnover.DOFade(0, 0.2f).SetDelay(1);
        }
    }

    public void SetTurnover(int money)
    {
        NowTurnOver = money;
        UpdateTurnover();
    }

    /// <summary>
    /// Above 20 turnover, the frog is switched to the PriceBigger20 state without its check.
    /// </summary>
    private void UpdateTurnover()
    {
        if (NowTurnOver > 20)
        {
            ChangeFrogState("PriceBigger20", false);
        }
    }

    public void UpdateAllPrice()
    {
        Shovel.SetPrice();
        foreach (var commodity in Commodities)
        {
            commodity.SetPrice();
        }
        Btn_UpdateShop.SetPrice();
    }

    /// <summary>
    /// Picks random priced commodities without replacement and zeroes their price until BuyFree of
    /// them are free or none are left to pick.
    /// </summary>
    public void RandomFree()
    {

        int buyFree = BuyFree;

        List<Shop_Commodity> payableCommodities = GetPayableCommodities();

        while (buyFree > 0 && payableCommodities.Count > 0)
        {
            int index = CommonFunc.RandomInt(0, payableCommodities.Count - 1);
            var commodity = payableCommodities[index];
            if (commodity.Price > 0)
            {
                commodity.Price = 0;
                commodity.UpdatePrice();
                buyFree--;
            }
            payableCommodities.RemoveAt(index);
        }
    }

    private List<Shop_Commodity> GetPayableCommodities()
    {
        List<Shop_Commodity> data = new();

        foreach (var commodity in Commodities)
        {
            if (commodity.Price > 0)
            {
                data.Add(commodity);
            }
        }

        return data;
    }
}
