/*
 * Plays a particle burst whose size equals a money amount, then returns itself to
 * Display_MoneyCoinPool once the particles stop. Init must run first: it caches the emission,
 * external-force and trigger modules and registers a force field and a trigger collider. OriginSet
 * turns forces off, turns them back on after ForceDelay, sets one burst of num particles, and
 * plays at pos with z set to 0.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class Display_MoneyCoin : MonoBehaviour
{
    public ParticleSystem Particle;
    private ParticleSystem.EmissionModule emission;
    private ParticleSystem.ExternalForcesModule externalForcesModule;
    private ParticleSystem.TriggerModule triggerModule;
    public float ForceDelay;
    private bool isPlay;
    private int moneyNum;

    private void Update()
    {
        // isPlay keeps an idle pooled coin from returning itself again before it has been played.
        if (isPlay && !Particle.isPlaying)
        {
            Disable();
        }
    }
    public void Init(ParticleSystemForceField forceField, RectTransform collider)
    {
        emission = Particle.emission;
        externalForcesModule = Particle.externalForces;
        triggerModule = Particle.trigger;
        externalForcesModule.AddInfluence(forceField);
        triggerModule.AddCollider(collider);
    }

    public void OriginSet(Vector3 pos, int num)
    {
        // Amounts of zero or less go straight back to the pool without playing.
        if (num <= 0)
        {
            Disable();
            return;
        }
        externalForcesModule.enabled = false;
        DOVirtual.DelayedCall(ForceDelay, () =>
        {
            externalForcesModule.enabled = true;
        });
        moneyNum = num;
        emission.burstCount = 1;
        emission.SetBurst(0, new ParticleSystem.Burst(0, num));
        this.gameObject.SetActive(true);
        this.transform.position = new Vector3(pos.x, pos.y, 0);
        Particle.Play();
        isPlay = true;
    }

    public void Disable()
    {
        isPlay = false;
        Display_MoneyCoinPool.instance.ReturnToPool(this);
    }
}
