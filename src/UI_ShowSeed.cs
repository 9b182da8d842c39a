using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Localization;

public class UI_ShowSeed : MonoBehaviour,IPointerClickHandler
{
    public TextMeshProUGUI TMP_Seed;
    public LocalizedString LocalizedStr_Seed;
    private string Str_Seed;

    public void Start()
    {
        Str_Seed = LocalizedStr_Seed.GetLocalizedString();
    }

    public void OnEnable()
    {
        Str_Seed = LocalizedStr_Seed.GetLocalizedString();
        // The localized format is fetched again on each enable, so a language change shows up the
        // next time the label appears, with the encoded seed as its first argument.
        TMP_Seed.text = string.Format(Str_Seed,IntObfuscator.Encode(GameFlowManager.instance.Seed));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        string _text = IntObfuscator.Encode(GameFlowManager.instance.Seed);
        GUIUtility.systemCopyBuffer = _text;
        Debug.Log("内容 " + _text + " 已复制到剪贴板！");
    }
}
