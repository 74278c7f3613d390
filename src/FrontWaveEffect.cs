/*
 * Tints the front wave particles with the world's gradient. Every system in particleSystems then
 * starts with zero emission over time.
 */
using UnityEngine;


public class FrontWaveEffect : GameEffect {

    [Header ("Front wave")]
    public ParticleSystem leftParticles;
    public ParticleSystem rightParticles;
    public ParticleSystem middleParticles;

    // Start is called before the first frame update
    public void Start () {
        SetParticleColor (The.world.particleGradient);

        foreach (ParticleSystem particles in particleSystems) {
            ParticleSystem.EmissionModule em = particles.emission;
            em.rateOverTime = 0f;
        }
    }
}
