/*
 * Sets a music AudioSource's volume every frame as the product of its own volume, a fade factor
 * that coroutines ramp over time, and Rennotra.Prefs.musicVolume. Start registers the instance in
 * the static current field. A new fade stops the one before it. A fade down to zero, or a call to
 * Stop, destroys the whole GameObject rather than just silencing it.
 */
using UnityEngine;

public class GameMusic : MonoBehaviour
{
    internal float volume = 1.0f;
    float fade = 1.0f;

    internal AudioSource source;

    // Current
    public static GameMusic current;

    // --------------------------------------------------------------------------------------------------------------------

    void Start()
    {
        if (!source) source = GetComponent<AudioSource>();
        SetVolume(volume);
        current = this;
    }

    public void SetVolume(float amount)
    {
        volume = amount;
    }
	
    void Update()
    {
        // source is the AudioSource beside it unless one was set before Start.
        source.volume = volume * fade * Rennotra.Prefs.musicVolume;
    }

    public void StartFade(float duration)
    {
        // StartFade restarts from silence, while FadeIn ramps up from whatever the fade value
        // currently is.
        fade = 0.0f;
        StopAllCoroutines();
        StartCoroutine(Fade(1, duration));
    }

    public void FadeIn(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(Fade(1, duration));
    }

    public void FadeOut(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(Fade(0, duration));
    }

    public void Stop()
    {
        Destroy(gameObject);
    }

    System.Collections.IEnumerator Fade(float goal, float duration)
    {
        float t = 0;
        float origFade = fade;
        while (true)
        {
            // t grows by the fraction of duration that passed this frame. With a duration of 2 and
            // 0.02 s frames, t grows 0.01 per frame, so the fade takes about 100 frames.
            t += (Time.deltaTime / duration);
            fade = Mathf.Lerp(origFade, goal, t);
            if (t >= 1)
            {
                if (goal == 0)
                {
                    Destroy(gameObject);
                }
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
