using UnityEngine;

/// <summary>
/// Opens the game-over page when the GameOver event fires.
/// </summary>
public class UI_Disp_GameOver : MonoBehaviour
{

    public GameObject GameOverPage;
    // Start is called before the first frame update
    void Start()
    {
        Manager.EventManager.AddListener<Manager.GameOver>( OnGameOver);
    }

    /// <summary>
    /// Remove the listener so the event never calls into a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        Manager.EventManager.RemoveListener<Manager.GameOver>(OnGameOver);
    }

    // 事件触发时执行的方法
    public void OnGameOver(Manager.GameOver evt)
    {
        GameOverPage.SetActive(true);
      
    }
}
