/*
 * Holds at most one chosen debuff card and one chosen buff card. Choosing a card deselects the
 * earlier card of the same kind, and the confirm button shows only while both slots are filled.
 * Confirm runs the debuff's effects, then the buff's, then hands control back to the endless-mode
 * map. Each enable clears both slots and shows or hides two optional cards from land and
 * time-limit state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Map_EndlessChooseBuff : MonoBehaviour
{
    public Map_EndlessBuff NowDebuff;
    public Map_EndlessBuff NowBuff;
    public GameObject Btn_Confirm;
    public Map_EndlessMode EndlessNode;
    public GameObject GO_ExpandLandBuff;
    public GameObject GO_TimeScaleSub;


    public void ChooseBuff(Map_EndlessBuff buff) {
        if (buff.IsDebuff) {
            if (NowDebuff!=null) {
                NowDebuff.isChosen = false;
                NowDebuff.UpdateView();
            }
            NowDebuff = buff;
            buff.isChosen = true;
            buff.UpdateView();

        }
        else {
            if (NowBuff != null) {
                NowBuff.isChosen = false;
                NowBuff.UpdateView();
            }
            NowBuff = buff;
            buff.isChosen = true;
            buff.UpdateView();
        }
        CheckConfirm();
    }

    /// <summary>
    /// A card that is in neither slot changes nothing, but the button visibility is still
    /// rechecked.
    /// </summary>
    public void Cancel(Map_EndlessBuff buff) {
        if (buff == NowBuff) {
            NowBuff = null;
            buff.isChosen = false;
            buff.UpdateView();
        }
        else if (buff == NowDebuff) {
            NowDebuff = null;
            buff.isChosen = false;
            buff.UpdateView();
        }
        CheckConfirm();
    }

    public void CheckConfirm() {
        Btn_Confirm.SetActive(NowDebuff != null && NowBuff != null);
    }

    /// <summary>
    /// Relies on both slots being set, which CheckConfirm ensures by showing the button only in
    /// that case.
    /// </summary>
    public void Confirm() {
        NowDebuff.ExecuteEffect();
        NowBuff.ExecuteEffect();

        EndlessNode.FinishChooseBuff();
        
    }

    public void OnEnable() {
        // Cancel clears both the slot and the card's isChosen, so a reopened page starts with
        // nothing selected.
        if (NowDebuff != null) Cancel(NowDebuff);
        if (NowBuff != null) Cancel(NowBuff);
        GO_ExpandLandBuff.SetActive(LandManager.instance.CanExpandLand);
        GO_TimeScaleSub.SetActive(GameFlowManager.instance.TimeLabelLimit>0);
        Btn_Confirm.SetActive(false);
    }
}
