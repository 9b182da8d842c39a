/*
 * Restarts a PlayableDirector timeline from the beginning and plays every listed particle system
 * together when Play is called.
 */
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Playables;

public class UI_Disp_HealthSub : MonoBehaviour
{
    public PlayableDirector Director;

    public List<ParticleSystem> Particles;

    public GameObject PostProcess_SubHealth;
    // Start is called before the first frame update
    void Start()
    {
        
    }
    
    void OnDestroy()
    {
       
    }

    public void Play()
    {
        // Resetting time to 0 before Play makes a repeat call replay from the start rather than
        // resume.
        Director.time = 0;
        Director.Play();
        
        foreach (var particle in Particles)
        {
            particle.Play();
        }
        

    }
}
