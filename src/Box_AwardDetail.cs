/*
 * Builds the hover tooltip for pack awards. Localized strings are fetched once, then combined by
 * placeholder replacement into a colored pack title, a description and, for packs above level 1, a
 * guarantee line. Box_Award calls SetData on pointer enter and Disappear on exit. SetData loads
 * the strings itself if Start has not run yet.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Localization.Settings;
public class Box_AwardDetail : MonoBehaviour
{
    public GameObject Detail;
    public TextMeshProUGUI TMP_Name;
    public TextMeshProUGUI TMP_Controduction;

    private string PendantName;
    private string CardName;
    /// <summary>
    /// SetData sets this to 1 for normal packs and 2 for big packs, and writes it into the
    /// guarantee line.
    /// </summary>
    public int GaraunteeNum;//已经保底的开出挂件数



    private string ObjectName;
    private string PackGuarantee;
    private string PackName;
    public Color[] RarityColors;
    public string[] RarityNames;
    private string BigPackSuffix;
    private void Start()
    {
        GetLocalizationStr();
    }
    private bool hasInit;
    /// <summary>
    /// hasInit makes the lookups run only once. RarityNames is replaced by a five-entry array in
    /// rarity order, so any inspector values are overwritten.
    /// </summary>
    private void GetLocalizationStr()
    {
        if (hasInit) return;
        hasInit = true;
        PendantName = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Pendant");
        CardName = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Card");
        PendantPackControduction = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "PendantPackControduction");
        CardPackControduction = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "CardPackControduction");
        BigPackSuffix = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "BigPackSuffix");

        PackName = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "PackName");
        RarityNames = new string[5];
        RarityNames[0] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "White");
        RarityNames[1] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Blue");
        RarityNames[2] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Red");
        RarityNames[3] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Gold");
        RarityNames[4] = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "Colorful");

        PackGuarantee = LocalizationSettings.StringDatabase.GetLocalizedString("UI", "PackGuarantee");
    }
    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="type"></param>
    /// <param name="num"></param>
    public void SetData(Vector3 position, BoxAwardType type, int num)
    {
        if (!hasInit)
            GetLocalizationStr();
        Appear();
        Detail.transform.position = position;
        string str;
        switch (type)
        {
            case BoxAwardType.PendantPack:
                GaraunteeNum = 1;
                ObjectName = PendantName;
                str = PackName.Replace("{Color}", RarityNames[num - 1]).Replace("{Pendant/Card}", ObjectName);
                TMP_Name.text = "<color=" + Common.CommonFunc.ColorTORGB(RarityColors[num - 1]) + ">" + str + "</color>";

                // The description strings are format strings: normal packs fill {0} and {1} with 3
                // and 1, and big packs with 5 and 2.
                TMP_Controduction.text = string.Format(PendantPackControduction, 3, 1);
                break;
            case BoxAwardType.BigPendantPack:
                GaraunteeNum = 2;
                ObjectName = PendantName;
                str = PackName.Replace("{Color}", RarityNames[num - 1]).Replace("{Pendant/Card}", ObjectName);
                TMP_Name.text = "<color=" + Common.CommonFunc.ColorTORGB(RarityColors[num - 1]) + ">" + str + BigPackSuffix + "</color>";

                TMP_Controduction.text = string.Format(PendantPackControduction, 5, 2);
                break;
            case BoxAwardType.CardPack:
                GaraunteeNum = 1;
                ObjectName = CardName;
                str = PackName.Replace("{Color}", RarityNames[num - 1]).Replace("{Pendant/Card}", ObjectName);
                TMP_Name.text = "<color=" + Common.CommonFunc.ColorTORGB(RarityColors[num - 1]) + ">" + str + "</color>";

                TMP_Controduction.text = string.Format(CardPackControduction, 3, 1);
                break;
            case BoxAwardType.BigCardPack:
                GaraunteeNum = 2;
                ObjectName = CardName;
                str = PackName.Replace("{Color}", RarityNames[num - 1]).Replace("{Pendant/Card}", ObjectName);

                TMP_Name.text = "<color=" + Common.CommonFunc.ColorTORGB(RarityColors[num - 1]) + ">" + str + BigPackSuffix + "</color>";
                TMP_Controduction.text = string.Format(CardPackControduction, 5, 2);
                break;
        }
        // Level-1 packs get no guarantee line. For a level 3 big card pack, the line gets
        // GaraunteeNum 2, RarityNames[2] and the card name, in that rarity's color.
        if (num > 1)
        {
            string b = PackGuarantee.Replace("{0}", GaraunteeNum.ToString()).Replace("{Color}", RarityNames[num - 1]).Replace("{Pendant/Card}", ObjectName);
            TMP_Controduction.text += "\n<color=" + Common.CommonFunc.ColorTORGB(RarityColors[num - 1]) + ">" + b + "</color>";
        }
    }
    [Header("挂件")]
    public string PendantPackControduction;
    [Header("卡牌")]
    public string CardPackControduction;
    /// <summary>
    /// 显示
    /// </summary>
    public void Appear()
    {
        Detail.SetActive(true);
    }

    /// <summary>
    /// 消失
    /// </summary>
    public void Disappear()
    {
        Detail.SetActive(false);
    }
}
