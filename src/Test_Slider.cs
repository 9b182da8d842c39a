/*
 * Copies the slider's value into the text when called from the slider's change event.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Test_Slider : MonoBehaviour
{
    public Slider slider;

    public TextMeshProUGUI TMP;
    public void OnValChange()
    {
        this.TMP.text =this.slider.value.ToString();
    }
}
