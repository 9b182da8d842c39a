/*
 * Asks GameManager.instance to change the background music to this component's FMOD event whenever
 * it is enabled, unless AutoPlayOnEnable is off.
 */
using UnityEngine;

using FMOD.Studio;
using FMODUnity;

public class BGM_Player : MonoBehaviour {
    public EventReference eventReference;
    public bool AutoPlayOnEnable = true;

    void OnEnable()
    {
        if(!AutoPlayOnEnable)   return;

        PlayBGM();
    }


    public void PlayBGM() {
        GameManager.instance.ChangeBGM(eventReference);
    }
}
