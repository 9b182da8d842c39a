/*
 * Drives one clickable choice in a map event. SetData strips an optional card or pendant reference
 * out of the description and fills `{name}` placeholders with goal values. It also splits the
 * effect text into a leading `{condition}` and a '#'-separated list of effects, and greys the
 * choice when the condition fails. Hovering shows the referenced card or pendant. A click logs the
 * choice, closes that detail, plays a sound, and runs each effect token in order. SetInteractable
 * uses the hover script found in Start, so Start must run before SetData.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class Map_EventChoice : MonoBehaviour, IPointerEnterHandler,IPointerExitHandler
{
    public MapEventChoice choiceInfo;
    public TextMeshProUGUI TMP_Choice;
    public int Index;
    public GameObject CannotInteractMask;
    public Material CannotInteractMat;


    #region 实现
    /// <summary>
    /// The effect text without its condition prefix, set by SetData and split by OnClick.
    /// </summary>
    string effect;
    bool canInteract = true;
    Display_UI_Hover Script_UIHover;

    #endregion
    #region 卡牌或贴纸详情
    public Transform SubCardPivot;
    public Transform SubPendantPivot;
    /// <summary>
    /// An empty or null SubName means there's no attached detail to show.
    /// </summary>
    string SubName;
    string SubType;
    CardInfo SubCard;
    PendantInfo SubPendant;
    /// <summary>
    /// Taken from the pool on pointer enter and released through Disappear on exit or click.
    /// </summary>
    Disp_Card CardDisplay;
    #endregion
    #region 音效相关
    [Header("音效")]
    FMOD.Studio.EventInstance SFX_Click;
    FMOD.Studio.EventInstance SFX_Enter;
    public FMODUnity.EventReference SFX_ClickEventPath;
    public FMODUnity.EventReference SFX_EnterEventPath;
    #endregion
    #region 设值
    private void Start()
    {
        Script_UIHover=GetComponent<Display_UI_Hover>();
        GetComponent<Button>().onClick.AddListener(OnClick);
        // Each FMOD instance is created once and restarted on every click or enter.
        SFX_Click=FMODUnity.RuntimeManager.CreateInstance(SFX_ClickEventPath);
        SFX_Enter = FMODUnity.RuntimeManager.CreateInstance(SFX_EnterEventPath);
    }

    #region 事件替换展示
    public void SetData(MapEventChoice info, int index) // 单文本
    {
        #region 局部函数
        string ReplacePlaceholders(string input) // 使用局部函数获取Goal
        {
            string pattern = @"\{([^}]+)\}";
            return System.Text.RegularExpressions.Regex.Replace(input, pattern, match =>
            {
                // Each `{name}` becomes the goal value cast to int, e.g. "Pay {A}" with a goal
                // value of 12 gives "Pay 12".
                int value = (int)EffectHandle.GetGoalVal(match.Groups[1].Value);
                return value.ToString();
            });
        }
        #endregion

        Index = index; // 选项序号
        choiceInfo = info;
        //1、处理选项描述1
        SubName = "";
        if (choiceInfo.Description.Contains("@"))
        {
            string pattern = @"@.*?@"; // 正则表达式
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(choiceInfo.Description, pattern);
            // Only a first marker equal to "@OriginPendant@" attaches the current character's
            // starting pendant, but every @…@ span is removed from the text.
            if (match.Success && match.Groups[0].Value == "@OriginPendant@")//原初贴纸
            {
                SubName = PendantManager.instance.StartPendant[DataManager.instance.NowCharacter];
                SubType = "Pendant";
                SubPendant = DataManager.instance.GetPendantByID(SubName);
            }
            choiceInfo.Description = System.Text.RegularExpressions.Regex.Replace(choiceInfo.Description, pattern, "");
        }
        if (choiceInfo.Description.Contains("|"))
        {
            // The text between the first two pipes names a card, checked first, or else a pendant;
            // "Get |X| now" gives SubName "X", and an unknown name throws.
            string[] subStrings = choiceInfo.Description.Split('|');
            SubName = subStrings[1];
            if (DataManager.instance.GetCardByName(SubName).Name == SubName)
            {
                SubType = "Card";
                SubCard = DataManager.instance.GetCardByName(SubName, false);
            }
            else if (DataManager.instance.GetPendantByName(SubName).Name == SubName)
            {
                SubType = "Pendant";
                SubPendant = DataManager.instance.GetPendantByName(SubName);
            }
            else
            {
                throw new System.Exception("附属显示物件不存在：" + SubName);
            }
        }
        // The pipes are dropped but the name stays in the shown text.
        choiceInfo.Description = choiceInfo.Description.Replace("|", "");

        TMP_Choice.text = ReplacePlaceholders(choiceInfo.Description);
        //2、处理选项条件与效果
        choiceInfo.Effect = choiceInfo.Effect.Replace(" ", "");
        string goalPart = "";
        // Assumes the brace opens at index 0: "{A}B#Exit" gives the condition "A" and the effect
        // "B#Exit".
        if (choiceInfo.Effect.Contains("{"))
        {
            // 检查是否是{}开头
            int endIndex = Common.CommonFunc.FindMatchingBracket(choiceInfo.Effect, 0, '{', '}');
            if (endIndex == -1)
            {
                throw new System.Exception(choiceInfo.Effect + "格式错误：找不到匹配的 '}'");
            }
            goalPart = choiceInfo.Effect.Substring(1, endIndex - 1);
            effect = choiceInfo.Effect.Substring(endIndex + 1);
        }
        else
        {
            effect = choiceInfo.Effect;
        }

        // 3、检查目标EffectHandle
        if (!EffectHandle.CheckIf(goalPart))
        {
            SetInteractable(false);
            return;
        }
        SetInteractable(true);
        return;
    }

    public void SetDescriptionAndEffect(string description,string effect)
    {
        // Only choiceInfo and the label change here; the parsed `effect` and the interactable
        // state keep their values from the last SetData.
        choiceInfo = new MapEventChoice(description, effect);
        TMP_Choice.text = choiceInfo.Description;
    }

    #endregion
    #endregion

    #region 点击
    public void OnClick()
    {
        if (!canInteract)
        {
            return;
        }

        //统计成就
        if(MapManager.instance.NowEventID.Contains("Bingo") && effect.Contains("Money") && SteamIntegration.instance != null)
        {
            // Adds a flat 10 per matching click, whatever amount the effect spends.
            SteamIntegration.instance.AddStat("ScratchCost", 10);
        }

        //保存nodelog
        MapManager.instance.AppendNodeLog(MapManager.instance.NowEventID + "选择了选项[" + (Index + 1) + "]:" + choiceInfo.Description);

        //删除附属信息显示
        if (SubName != null && SubName != "")
        {
            if (SubType == "Card")
            {
                CardDisplay.Disappear(true);
            }
            else if (SubType == "Pendant")
            {
                PendantManager.instance.CloseDisplayPendantDetail();
            }
        }
        //处理选项效果
        SFX_Click.start();
        // Tokens run in order, so "Turn#Exit" calls EventTurn and then CloseEventPage.
        string[] effects = effect.Split('#');
        foreach (var _effect in effects)
        {
            switch (_effect)
            {
                case "Exit":
                    {
                        MapManager.instance.CloseEventPage();
                        break;
                    }
                case "Turn":
                    {
                        // EventTurn gets the 1-based index, a flag for the self-picture variant,
                        // and a suffix of "", "Y" or "N".
                        MapManager.instance.EventTurn(Index+1, false, "");
                        break;
                    }
                case "TurnYes":
                    {
                        MapManager.instance.EventTurn(Index+1, false, "Y");
                        break;
                    }
                case "TurnNo":
                    {
                        MapManager.instance.EventTurn(Index+1, false, "N");
                        break;
                    }
                case "TurnSelfPic":
                    {
                        MapManager.instance.EventTurn(Index + 1, true, "");
                        break;
                    }
                case "Update":
                    {
                        // Re-parses the same choiceInfo, so the condition and label are evaluated
                        // again.
                        SetData(choiceInfo, Index);
                        break;
                    }
                case "DeleteOriginCard":
                    {
                        MapManager.instance.DeleteOriginCard();
                        break;
                    }
                default:
                    {
                        // Any other token goes to EffectHandle under the "MapEvent" context, and
                        // its out value is discarded.
                        EffectHandle.ExecuteResult(_effect, "MapEvent", out _);
                        break;
                    }
            }
        }
        // Called after each visual change in this class: clicks, enters and exits.
        MapManager.instance.EventCameraRenderOnce();
    }

    public void SetInteractable(bool interactable)
    {
        // 刷新自己的Image为变灰Shader
        if (interactable)
        {
            // A null material brings back the default UI material; CannotInteractMat draws the
            // greyed look.
            GetComponent<Image>().material = null;
        }
        else
        {
            GetComponent<Image>().material = CannotInteractMat;
        }
        Script_UIHover.enabled = interactable;
        canInteract = interactable;
        CannotInteractMask.SetActive(!interactable);
    }
    #endregion

    #region 鼠标事件
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Locked choices get no sound and no detail popup.
        if (!canInteract)
        {
            return;
        }
        SFX_Enter.start();
        if (SubName != null && SubName != "")
        {
            if (SubType == "Card")
            {
                CardDisplay = DisplayCardPool.Instance.GetFromPool();
                // The pooled card is placed at SubCardPivot.
                CardDisplay.SetDataAppear(SubCardPivot.position, SubCard, false);
            }
            else if (SubType == "Pendant")
            {
                PendantManager.instance.DisplayPendantDetail(SubPendant, SubPendantPivot.position, false);
            }
        }
        MapManager.instance.EventCameraRenderOnce();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!canInteract)
        {
            return;
        }
        if (SubName != null && SubName != "")
        {
            if (SubType == "Card")
            {
                // Releases the card taken in OnPointerEnter.
                CardDisplay.Disappear(true);
            }
            else if (SubType == "Pendant")
            {
                PendantManager.instance.CloseDisplayPendantDetail();
            }
        }
        MapManager.instance.EventCameraRenderOnce();
    }
    #endregion
}
