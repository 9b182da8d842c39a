using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A button handler loads "Scene_Game"; Start and Update are empty.
/// </summary>
public class Test_Restart1 : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnClick()
    {
        SceneManager.LoadScene("Scene_Game");
    }
}
