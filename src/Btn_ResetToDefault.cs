/*
 * Resets every key binding, then refreshes each listed KeybindingUI so its text shows the new key.
 */
using System.Collections.Generic;
using UnityEngine;

public class Btn_ResetToDefault : MonoBehaviour
{
    public List<KeybindingUI> Keys;

    public void OnClick()
    {
        InputManager.Instance.ResetKeybindings();

        foreach (var item in Keys)
        {
            item.UpdateText();
        }
    }
}
