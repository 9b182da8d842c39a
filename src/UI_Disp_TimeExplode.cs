/*
 * Replays the time-explode effect on each TimeExplode event: the UI animator state restarts from
 * its first frame, the timeline is rewound to zero and played, and each listed particle system
 * plays.
 */
using System.Collections.Generic;
using Manager;
using UnityEngine;
using UnityEngine.Playables;

public class UI_Disp_TimeExplode : MonoBehaviour
{
    public PlayableDirector Director;
    public List<ParticleSystem> Particles;
    public GameObject TimeExplodePostProcess;
    public Animator Ani_UI;
    private void Start()
    {
        EventManager.AddListener<TimeExplode>(OnTimeExplode);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<TimeExplode>(OnTimeExplode);
    }

    public void OnTimeExplode(TimeExplode evt)
    {
        Ani_UI.Play("TimeExplode",0,0);
        Director.time = 0;
        Director.Play();
        foreach (var t in Particles)
        {
            t.Play();
        }
    }
}
