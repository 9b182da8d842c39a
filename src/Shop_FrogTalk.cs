/*
 * Holds a TextMeshPro text reference for other code to fill; it has no behaviour of its own.
 */
using TMPro;
using UnityEngine;

public class Shop_FrogTalk : MonoBehaviour
{
    public TextMeshProUGUI TMP_Text;
}
