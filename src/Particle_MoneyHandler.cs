/*
 * Ends the life of any particle of the attached system as soon as it enters one of the system's
 * trigger colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class Particle_MoneyHandler : MonoBehaviour
{
    ParticleSystem ps;
    List<ParticleSystem.Particle> enterParticles;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        enterParticles = new List<ParticleSystem.Particle>();
    }

    private void OnParticleTrigger()
    {
        // 收集所有进入触发器的粒子
        int numEnter = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enterParticles);

        // 修改粒子的状态
        for (int i = 0; i < numEnter; i++)
        {
            ParticleSystem.Particle particle = enterParticles[i];
            // A remaining lifetime of zero kills the particle. Particle is a struct, so each
            // changed copy must be stored back in the list and then written with
            // SetTriggerParticles.
            particle.remainingLifetime = 0;  // 停止进入的粒子

            enterParticles[i] = particle;
        }

        ps.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, enterParticles);
    }
}
