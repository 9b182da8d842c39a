/*
 * Formats an entry as a bold, size-23, coloured name line followed by its explanation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Disp_Entry : MonoBehaviour
{
    public TextMeshProUGUI TMP_Text;

    public void SetText(string name, string explain)
    {
        TMP_Text.text = "<b><size=23><color=#290D01>" + name + "</color></size></b>" +
                        "\n" + explain;
    }
}
