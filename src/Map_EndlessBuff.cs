/*
 * Handles one selectable buff or debuff card in the endless-mode picker. A click hands the card to
 * its parent chooser unless it is already chosen. The chooser then sets isChosen and calls
 * UpdateView, which picks one of four colour pairs from IsDebuff and isChosen and shows the
 * triangle only while the card is chosen. On confirm, ExecuteEffect runs the card's effect string
 * piece by piece.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Map_EndlessBuff : MonoBehaviour
{
    public string Effect;
    public Map_EndlessChooseBuff ParentHandler;
    public bool IsDebuff;
    public Image Image_BG;
    public Image Image_Frame;
    public GameObject GO_Triangle;

    [Header("负面效果")]
    public Color Color_Debuff_BG_Chosen;
    public Color Color_Debuff_Frame_Chosen;
    public Color Color_Debuff_BG_Normal;
    public Color Color_Debuff_Frame_Normal;
    [Header("正面效果")]
    public Color Color_Buff_BG_Chosen;
    public Color Color_Buff_Frame_Chosen;
    public Color Color_Buff_BG_Normal;
    public Color Color_Buff_Frame_Normal;

    public bool isChosen;

    public void Start() {
        // Colours are applied once at start, so the card matches its inspector-set isChosen before
        // any click.
        UpdateView();
    }
    public void OnClick() {
        // A chosen card is deselected only by the chooser, when another card of the same kind is
        // picked or the card is cancelled.
        if (isChosen) return;
        ParentHandler.ChooseBuff(this);
    }

    public void UpdateView() {
        GO_Triangle.SetActive(isChosen);
        if (isChosen) {
            if (IsDebuff) {
                Image_Frame.color = Color_Debuff_Frame_Chosen;
                Image_BG.color = Color_Debuff_BG_Chosen;
            }
            else {
                Image_Frame.color = Color_Buff_Frame_Chosen;
                Image_BG.color = Color_Buff_BG_Chosen;
            }
        }
        else {
            if (IsDebuff) {
                Image_Frame.color = Color_Debuff_Frame_Normal;
                Image_BG.color = Color_Debuff_BG_Normal;
            }
            else {
                Image_Frame.color = Color_Buff_Frame_Normal;
                Image_BG.color = Color_Buff_BG_Normal;
            }
        }
    }

    public void ExecuteEffect() {
        // Pieces are separated by '#', so "a#b" runs a and then b, each tagged with the source
        // "EndlessBuff".
        string[] effects = Effect.Split('#');
        foreach (var effect in effects)
        {
            EffectHandle.ExecuteResult(effect, "EndlessBuff", out _);
        }
    }
}
