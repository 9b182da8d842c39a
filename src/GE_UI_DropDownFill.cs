/*
 * Fills the attached TMP_Dropdown at start from the enum type chosen by thisEnum in the inspector.
 */
using TMPro;
using UnityEngine;
using Common;

public class GE_UI_DropDownFill : MonoBehaviour
{
    [SerializeField] GameEnum thisEnum;       
    TMP_Dropdown _thisDropDown;
    private void Start()
    {
        _thisDropDown = GetComponent<TMP_Dropdown>();
        // Each case passes a member of the matching enum type, with CardSort using CardType; any
        // other value leaves the dropdown unchanged.
        switch (thisEnum)
        {
            case GameEnum.CardCategory:
                CommonFunc.SetDropDownWithEnum(_thisDropDown,CardCategory.Item);
                break;
            case GameEnum.CardSort:
                CommonFunc.SetDropDownWithEnum(_thisDropDown,CardType.Animal);

                break;
            case GameEnum.CardCombo:
                CommonFunc.SetDropDownWithEnum(_thisDropDown, CardCombo.Fightback);
                break;
            default: break;
        }

    }

}
