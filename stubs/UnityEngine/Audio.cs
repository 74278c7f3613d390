// Stand-in for Unity's audio: AudioClip, AudioSource and AudioListener, as state only (nothing is
// heard). Play makes isPlaying true until Stop, or for a clip that does not loop until its length
// divided by the pitch has passed on the simulated unscaled clock (audio ignores Time.timeScale).
// A blank clip (length 0) is therefore no longer playing on the next check. A disabled or inactive
// source does not play.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples, frequency = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public float minDistance = 1f, maxDistance = 500f;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public bool isPlaying
            => playing && isActiveAndEnabled
               && (loop || (Time.unscaledTime - startTime) * Mathf.Abs(pitch) < (clip != null ? clip.length : 0f));

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop() => playing = false;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
