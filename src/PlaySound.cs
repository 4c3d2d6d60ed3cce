using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays one-shot sounds through a mixer group. Each call makes a short-lived object with its own
/// AudioSource that is removed once the clip has played. Clips named by string are loaded from
/// Resources/Sounds/.
/// </summary>
public static class PlaySound
{
    const string clipFolder = "Sounds/";

    public static void Play(AudioMixerGroup group, string clipName, float volume)
    {
        Play(group, Load(clipName), 1f, volume);
    }

    public static void PlayRandomPitch(AudioMixerGroup group, string clipName, float minPitch, float maxPitch, float volume)
    {
        Play(group, Load(clipName), Random.Range(minPitch, maxPitch), volume);
    }

    public static void PlayRandomPitch(AudioMixerGroup group, AudioClip clip, float minPitch, float maxPitch, float volume)
    {
        if (clip == null)
        {
            Debug.LogWarning("PlaySound: no clip given, nothing played.");
            return;
        }
        Play(group, clip, Random.Range(minPitch, maxPitch), volume);
    }

    /// <summary>
    /// Plays the clip shifted by one of the semitones, picked at random, plus transpose: pitch is
    /// 2^((semitone + transpose) / 12), as Audio_ToneBursts computes it.
    /// </summary>
    public static void PlayRandomSemitone(AudioMixerGroup group, string clipName, float[] semitones, float transpose, float volume)
    {
        float semitone = semitones[Random.Range(0, semitones.Length)];
        Play(group, Load(clipName), Mathf.Pow(2, (semitone + transpose) / 12), volume);
    }

    static AudioClip Load(string clipName)
    {
        AudioClip clip = Resources.Load(clipFolder + clipName, typeof(AudioClip)) as AudioClip;
        if (clip == null)
            Debug.LogWarning("PlaySound: no clip at Resources/" + clipFolder + clipName + ", nothing played.");
        return clip;
    }

    static void Play(AudioMixerGroup group, AudioClip clip, float pitch, float volume)
    {
        if (clip == null)
            return;

        GameObject go = new GameObject("PlaySound_" + clip.name);
        AudioSource source = go.AddComponent<AudioSource>();
        source.outputAudioMixerGroup = group;
        source.pitch = pitch;
        source.volume = volume;
        source.clip = clip;
        source.Play();
        // A lower pitch plays the clip more slowly, so the source is kept that much longer.
        Object.Destroy(go, clip.length / pitch);
    }
}
