// Stand-in for the Unity engine: audio sources, clips, the listener and the mixer (state only, no sound).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>A clip; the host sets its name and length.</summary>
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// Keeps what it was told: isPlaying is set by Play and cleared by Stop and Pause; a clip never
    /// ends by itself. PlayOneShot leaves isPlaying alone and keeps the last one-shot.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;

        /// <summary>Stand-in entry points: how often Play was called, and the last one-shot with its volume.</summary>
        public int playCount;
        public int oneShotCount;
        public AudioClip lastOneShot;
        public float lastOneShotVolume;

        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
            playCount++;
        }

        public void Stop() { playing = false; }
        public void Pause() { playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            lastOneShot = clip;
            lastOneShotVolume = volumeScale;
            oneShotCount++;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
    }

    /// <summary>Keeps its exposed float values and the snapshot last transitioned to.</summary>
    public class AudioMixer : Object
    {
        /// <summary>Stand-in entry points: the snapshot of the last transition and its time to reach.</summary>
        public AudioMixerSnapshot currentSnapshot;
        public float lastTransitionTime;

        Dictionary<string, float> floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }

        /// <summary>The snapshot with the greatest weight becomes the current one.</summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = -1;
            for (int i = 0; i < snapshots.Length; i++)
                if (best < 0 || weights[i] > weights[best]) best = i;
            if (best >= 0) currentSnapshot = snapshots[best];
            lastTransitionTime = timeToReach;
        }
    }
}
