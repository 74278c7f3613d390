/*
 * Controls the life of a spawned effect. With AfterTime, Update adds scaled or unscaled frame
 * time, counting from zero after each enable, and calls Kill once the total reaches lifetime. With
 * Manually, some other code must call Kill. Kill either destroys the GameObject or only
 * deactivates it so it can be enabled again.
 */
using UnityEngine;

public class GameEffect : MonoBehaviour
{
    public enum DestroyType
    {
        AfterTime,
        Manually,
    }
    public enum DestroyMethod
    {
        Destroy,
        Disable
    }

    public float lifetime = 1;

    public DestroyType destroy = DestroyType.AfterTime;
    public DestroyMethod destroyMethod = DestroyMethod.Destroy;
    public bool useUnscaledTime = false;

    float time;

    [Header("References")]
    public Renderer[] renderers;

    [Header("Particles")]
    public ParticleSystem[] particleSystems;
    public Transform floor;

    void OnEnable()
    {
        time = 0;
    }

    void OnDisable()
    {
        // With the Destroy method an effect disabled from outside is destroyed as well; with the
        // Disable method it is already going inactive, and comes back with its parent.
        if (destroyMethod == DestroyMethod.Destroy) Kill();
    }

    public virtual void Update()
    {
        if (destroy == DestroyType.AfterTime)
        {
            float delta = Time.deltaTime;
            if (useUnscaledTime)
            {
                delta = Time.unscaledDeltaTime;
            }
            time = time + delta;
            // With a lifetime of 1 at 60 fps, Kill runs after about 60 frames.
            if (time >= lifetime)
            {
                Kill();
            }
        }
    }

    public void SetParticleColor(Color col)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            SetParticleColor(col, i);
        }
    }

    public void SetParticleColor(Color col, int partId)
    {
        // MainModule is a handle, so setting startColor on the local copy still changes the
        // particle system. partId must be a valid index into particleSystems.
        ParticleSystem.MainModule ma = particleSystems[partId].main;
        ma.startColor = col;
    }

    public void SetParticleColor(ParticleSystem.MinMaxGradient gradient)
    {
        foreach (ParticleSystem ps in particleSystems)
        {
            ParticleSystem.MainModule ma = ps.main;
            ma.startColor = gradient;
        }
    }

    public virtual void Kill()
    {
        // The timer is reset so that an effect that was only disabled starts its countdown afresh
        // when it is enabled again.
        time = 0;
        switch (destroyMethod)
        {
            case DestroyMethod.Destroy:
                {
                    Destroy(gameObject);
                    break;
                }
            case DestroyMethod.Disable:
                {
                    gameObject.SetActive(false);
                    break;
                }
        }
    }
}
