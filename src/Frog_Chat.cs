/*
 * Shows a chat bubble with the given text and hides it once DisappearTime seconds have passed
 * since the latest HandleChat call; each new call restarts that countdown.
 */
using TMPro;
using UnityEngine;

public class Frog_Chat : MonoBehaviour
{
    public float DisappearTime  = 60f;
    public TextMeshProUGUI TMP_Text;
    public GameObject ChatBubble;
    private float nowTime;
    private bool isActive;

    public void HandleChat (string content)
    {
        TMP_Text.text = content;
        ChatBubble.SetActive(true);
        isActive = true;
        nowTime = Time.time;
    }

    private void Update ()
    {
        if( isActive && Time.time - nowTime > DisappearTime )
        {
            ChatBubble.SetActive(false);
            isActive = false;
        }
    }
}
