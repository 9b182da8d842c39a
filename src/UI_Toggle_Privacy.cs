/*
 * Tints the image green when the privacy toggle turns on, and back to white when it turns off.
 */
using UnityEngine;
using UnityEngine.UI;
public class UI_Toggle_Privacy : MonoBehaviour
{
    public Image image;

    public void OnValueChanged(bool value)
    {

        if (value) // Toggle being ON
        {
            image.color = new Color(140f / 255f, 217f / 255f, 127f / 255f);
           
        }
        else // Toggle being Off
        {
            image.color = Color.white;
        }
    }
}
