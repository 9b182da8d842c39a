/*
 * Button handler that loads the scene named SampleScene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Test_Restart : MonoBehaviour
{
    public void Btn_Restart()
    {
        SceneManager.LoadScene("SampleScene");
    }
}
