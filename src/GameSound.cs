/*
 * A sound on an object. Every frame it sets its AudioSource's volume to its own volume times
 * Rennotra.Prefs.soundVolume, or to zero while Audio.enabled is false. Audio.PlayClipAt makes one
 * for each sound it plays; the scene's running sounds (engine, water, mid-air, ambience) carry one
 * too, and their owners set volume each frame.
 */
using UnityEngine;

public class GameSound : MonoBehaviour
{
    public AudioSource source;
    public float volume = 1.0f;

    void Update()
    {
        if (source)
        {
            source.volume = Audio.enabled ? volume * Rennotra.Prefs.soundVolume : 0;
        }
    }
}
