/*
 * Counts clicks: the first enables the TimeExplode unit, starting its sequence, and the fourth
 * ends the tutorial.
 */
using UnityEngine;

public class Tutorial_EndRoundListener : MonoBehaviour
{

    public int times = 0;
 
    public void OnClick()
    {
        times++;
        if(times ==1)
        {
            TutorialManager.instance.Tutorial_TimeExplode.gameObject.SetActive(true);

        }else if(times == 4)
        {

            TutorialManager.instance.EndTutorial();
        }


    }
}
