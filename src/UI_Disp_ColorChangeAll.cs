/*
 * Copies one inspector color into a list of Images and into the start color of a list of particle
 * systems, keeping each target's own alpha, every LateUpdate and on inspector edits.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class UI_Disp_ColorChangeAll : MonoBehaviour
{
    [OnValueChanged("UpdateColor")]
    public Color color;

    public ParticleSystem particle;
    
    public List<Image> NeedChange;
    public List<ParticleSystem> Particle;
    public void UpdateColor()
    {
        foreach (var image in NeedChange)
        {
           image.color=new Color(color.r, color.g, color.b, image.color.a);
        }

        foreach (var i in Particle)
        {
            // MainModule is a struct handle into the particle system, so setting startColor on the
            // copy still changes the system.
            ParticleSystem.MainModule main = i.main;
            main.startColor =
                new Color(color.r, color.g, color.b, main.startColor.color.a) ;
            
        }
    }

    void LateUpdate()
    {
        UpdateColor();
    }
}
