/*
 * Opens and closes the shop page. A full open clears the hand, restocks the shop and makes some
 * items free; BackShop reopens it without generating stock. Open also sets the frog skin and
 * broadcasts a money state change. FMOD instances for the enter and exit sounds are created in
 * Start and reused on every open and close. OnInOver and OnOutBegin hide and show the map, and
 * Close hands control back to the map after a fixed delay.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using Manager;
using Spine;
using Spine.Unity;
using System.Resources;
using UnityEngine;
using UnityEngine.UI;

public class UI_Shop : MonoBehaviour
{
    public GameObject Page;
    public Animator Animator_UI;
    public Animator Animator_Shop;
    public GameObject Map;
    public GameObject Page_Sell;
    public Shop_Generate Generater;
    public SkeletonGraphic FrogSkeleton;

    [Header("音效")]
    EventInstance SFX_Enter;
    EventInstance SFX_Exit;
    public EventReference SFX_EnterEventPath;
    public EventReference SFX_ExitEventPath;

    void Start()
    {
        SFX_Enter = RuntimeManager.CreateInstance(SFX_EnterEventPath);
        SFX_Exit = RuntimeManager.CreateInstance(SFX_ExitEventPath);
    }

    private void OnDestroy()
    {
    }

    public void Update()
    {
       
    }

    public void OpenAllShop()
    {
        Shop_SharedItem.instance.Frog.NeedDisplay = true;
        Manager.MoneyStateChange state = Manager.Events.MoneyStateChange;
        // The roll gives 0 to 99: 0 or 1 picks the first skin (2%), 2 to 50 the second (49%), and
        // 51 to 99 the third (49%).
        int num = Random.Range(0, 100);
        if (num <= 1)
        {
            SetSkin("裸体");
        }
        else if (num <= 50)
        {
            SetSkin("T恤_红色夏威夷");
        }
        else
        {
            SetSkin("花衬衫_红");
        }
        state.index = 1;
        Manager.EventManager.Broadcast(state);
        Open();
    }


    public void SetSkin(string skinName)
    {
        if (FrogSkeleton == null)
            return;

        var skeleton = FrogSkeleton.Skeleton;
        var newSkin = skeleton.Data.FindSkin(skinName);
        if (newSkin != null)
        {
            // Resetting the slots to the setup pose shows the new skin's attachments, and
            // Update(0) applies the change without waiting for the next frame.
            skeleton.SetSkin(newSkin);
            skeleton.SetSlotsToSetupPose();
            FrogSkeleton.Update(0);
        }
        else
        {
            Debug.LogWarning($"皮肤 {skinName} 未找到！");
        }
    }

    public void BackShop()
    {
        Shop_SharedItem.instance.Frog.NeedDisplay = true;
        Manager.MoneyStateChange state = Manager.Events.MoneyStateChange;
        state.index = 1;
        Manager.EventManager.Broadcast(state);
        Open(false);
    }

    #region Open & Close邏輯

    public void Open(bool needGenerate = true)
    {
        // Only a fresh entry discards the hand to the bag and raises the page's canvas sort order
        // to 200.
        if (needGenerate)
        {
            CardManager.Instance.DiscardCardsReturnBag(); // 丢弃卡牌
            Page.GetComponent<Canvas>().sortingOrder = 200;
        }

        Page.SetActive(true);
        Generater.Generate(needGenerate);
        this.Animator_Shop.enabled = true;
        this.Animator_Shop.Play("In");

        SFX_Enter.start();

        // Runs after Generate, so free items are picked from the stock Generate has just set up.
        if (needGenerate)
        {
            Shop_SharedItem.instance.RandomFree();
        }
    }

    public void OnInOver()
    {
        Shop_SharedItem.instance.CanInteract = true;
        Map.SetActive(false);
    }

    public void OnOutBegin()
    {
        Map.SetActive(true);
    }

    /// <summary>
    /// Hides the frog and locks buying at once. With gotoNext, the map opens non-interactive, and
    /// after 1.32 s the map is unlocked and the page is hidden.
    /// </summary>
    public void Close(bool gotoNext = true)
    {
        SFX_Exit.start();
        this.Animator_Shop.Play("Out");

        Shop_SharedItem.instance.Frog.NeedDisplay = false;
        Shop_SharedItem.instance.CanInteract = false;

        if (gotoNext)
        {
            MapManager.instance.OpenMap(false);
            MapManager.instance.MapCanInteract = false;
            DOVirtual.DelayedCall(1.32f, delegate
            {
                MapManager.instance.MapCanInteract = true;
                Page.SetActive(false);
            });
        }
    }

    #endregion

    public void Btn_CloseShop()
    {
        Close();
    }

    public void OpenSellPage()
    {
        Page_Sell.SetActive(true);
    }
}
