/*
 * Plays the game's sound effects. Each sound gets its own object with an AudioSource and a
 * GameSound, which keeps it at its own volume times Rennotra.Prefs.soundVolume; while enabled is
 * false nothing is heard. A sound that does not loop removes its object once its clip has played.
 * PlayClip is for flat UI sounds, PlayClipAt for sounds placed in the world.
 */
using UnityEngine;

public static class Audio
{
    public static bool enabled = true;

    // Pitch variation has its own generator, so sounds do not shift the game's Random sequence.
    static System.Random pitchRandom = new System.Random();

    public static void PlayClip(AudioClip clip, float volume = 1, bool randomizePitch = true)
    {
        if (!enabled || !clip)
        {
            return;
        }
        PlayClipAt(clip, Vector3.zero, volume, 0, randomizePitch);
    }

    public static GameSound PlayClipAt(AudioGroup group, Vector3 position, float volume = 1, float spatialBlend = 1, bool randomizePitch = true, bool loop = false)
    {
        return PlayClipAt(group ? group.GetClip() : null, position, volume, spatialBlend, randomizePitch, loop);
    }

    /// <summary>
    /// Never returns null: without a clip, or while disabled, the GameSound is still made (so
    /// callers can set its source up) but plays nothing and goes at the end of the frame.
    /// </summary>
    public static GameSound PlayClipAt(AudioClip clip, Vector3 position, float volume = 1, float spatialBlend = 1, bool randomizePitch = true, bool loop = false)
    {
        GameObject obj = new GameObject("Sound");
        obj.transform.position = position;

        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = clip;
        source.spatialBlend = spatialBlend;
        source.loop = loop;
        source.pitch = randomizePitch ? 0.9f + 0.2f * (float)pitchRandom.NextDouble() : 1;

        GameSound sound = obj.AddComponent<GameSound>();
        sound.source = source;
        sound.volume = volume;
        source.volume = enabled ? volume * Rennotra.Prefs.soundVolume : 0;

        bool playing = enabled && clip;
        if (playing)
        {
            source.Play();
        }
        if (!loop || !playing)
        {
            Object.Destroy(obj, playing ? clip.length / source.pitch : 0);
        }
        return sound;
    }
}
