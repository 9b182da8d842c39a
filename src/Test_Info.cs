/*
 * Toggles needDisplay with F2 and keeps a smoothed frame time; OnGUI draws nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Test_Info : MonoBehaviour
{
    private float deltaTime;
    public GameObject FPSTestActiveObj;

    public bool needDisplay;
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.F2))
        {
            needDisplay = !needDisplay;
        }
        // Moves the average 10% toward the latest frame, e.g. 0.020 and 0.030 give 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    private void OnGUI()
    {
    }
}
