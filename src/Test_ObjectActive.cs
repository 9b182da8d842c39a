/*
 * Each Left Shift + C press deactivates GOs[index] and moves index to the next object, wrapping to
 * 0 after the last. OnGUI prints the current index in green at the top left.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Test_ObjectActive : MonoBehaviour
{
    public GameObject[] GOs;
    public int index;
    private void Update()
    {
        if(Input.GetKey(KeyCode.LeftShift)&&Input.GetKeyDown(KeyCode.C))
        {
            // Objects are only ever deactivated, so after one full cycle the presses hit objects
            // that are already inactive.
            GOs[index].SetActive(false);
            index++;
            if(index>=GOs.Length)
            {
                index = 0;
            }
        }
    }

    private void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Label height and font size are 2% of screen height by integer division, e.g. 1080 gives
        // 21.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0.0f, 1f, 0.0f, 1.0f);
        string text = string.Format("index:{0}", index);
        GUI.Label(rect, text, style);

    }
}
