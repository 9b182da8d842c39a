/*
 * Plays a particle system together with an optional FMOD StudioEventEmitter. Start falls back to
 * components on the same GameObject for any field left empty, and Play skips the sound when no
 * emitter is set.
 */
using FMODUnity;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class PerticleWithSound : MonoBehaviour
{
    public ParticleSystem Particle;
    public StudioEventEmitter Sound;

    void Start()
    {
        if(Particle == null)    Particle = GetComponent<ParticleSystem>();
        if(Sound == null)       Sound = GetComponent<StudioEventEmitter>();
    }

    public void Play()
    {
        Particle.Play();
        if(Sound != null)
        {
            Sound.Play();
        }
    }
}
