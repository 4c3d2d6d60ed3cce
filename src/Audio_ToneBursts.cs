/*
 * Plays one clip several times as delayed, pitch-shifted one-shots on a single AudioSource routed
 * to a mixer group. The 6 key or PlayAllClips starts one coroutine per entry in clips, and each
 * coroutine waits, sets the pitch, then fires the clip.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Audio_ToneBursts : MonoBehaviour {

	public AudioClip clip;
	public UnityEngine.Audio.AudioMixerGroup audioGroup;

	public float semitoneTranspose = -4;
	public AudioToneEffect[] clips;

	AudioSource audio;

	void Awake () {
		audio = GetComponent<AudioSource> ();
		audio.outputAudioMixerGroup = audioGroup;
	}

	void Update () {
		if(Input.GetKeyDown (KeyCode.Alpha6)){
			PlayAllClips ();
		}
	}

	public void PlayAllClips () {
		for (int i = 0; i < clips.Length; i++) {
			StartCoroutine (PlayClip (clip, clips[i].volume, clips[i].delay, clips[i].semitone));
		}
	}
	
	IEnumerator PlayClip (AudioClip clip, float volume, float delay = 0, float semitone = 0) {
		yield return new WaitForSeconds (delay);
        // Pitch ratio is 2^(semitones/12). For example, semitone 0 with transpose -4 gives
        // 2^(-4/12) ≈ 0.794, and semitone 12 with transpose 0 gives 2.
        audio.pitch = Mathf.Pow(2, (semitone + semitoneTranspose) / 12);
        audio.PlayOneShot (clip, volume);
	}

}

[System.Serializable]
public class AudioToneEffect {
	public float delay;
	public float semitone;
	[Range(0,1)]
	public float volume = 1;
}
