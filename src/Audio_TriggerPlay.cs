/*
 * Plays a list of one-shot clips through the attached AudioSource, which Awake routes to a mixer
 * group. PlayAllClips starts every clip at once as a separate coroutine, and each waits its own
 * delay. Playback runs on enable, on trigger entry by a collider with the chosen tag, or from a
 * public call.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Audio_TriggerPlay : MonoBehaviour 
{
	public bool playWithTrigger = false;
	public bool playOnOnEnable = false;
	public string affectableTag;
	public UnityEngine.Audio.AudioMixerGroup audioGroup;
    public AudioEffect[] clips;
    AudioSource audio;


    void Awake()
    {
        audio = GetComponent<AudioSource>();
        audio.outputAudioMixerGroup = audioGroup;
    }

    void OnEnable()
    {
        if(playOnOnEnable)
            PlayAllClips();
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            PlayAllClips();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(playWithTrigger && other.tag == affectableTag)
            PlayAllClips();
    }

    public void PlayAllClips()
    {
        for (int i = 0; i < clips.Length; i++)
        {
            StartCoroutine(PlayClip(clips[i].clip, clips[i].volume, clips[i].delay, clips[i].pitch));
        }
    }

    IEnumerator PlayClip(AudioClip clip, float volume, float delay = 0, float pitch = 1)
    {
        yield return new WaitForSeconds(delay);
		// Pitch is set on the shared source, so clips that overlap in time all play at the pitch
		// set by the latest one to start.
		audio.pitch = pitch;
        audio.PlayOneShot(clip, volume);
    }
}

[System.Serializable]
public class AudioEffect
{
    public AudioClip clip;
    public float delay = 0;
    [Range(0, 1)]
    public float volume = 1;
    [Range(-3, 3)]
    public float pitch = 1;
}
