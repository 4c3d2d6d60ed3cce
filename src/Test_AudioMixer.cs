using UnityEngine;
using UnityEngine.Audio;

public class Test_AudioMixer : MonoBehaviour {


	public AudioMixer mixer;
	public AudioMixerGroup group;
	public AudioMixerSnapshot snapShot;
	[Range(0.0001f,1)]
	public float volumeMusic;
	public float volumeReal;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Converts linear volume to decibels. 1 gives 0 dB, 0.5 about -6 dB and 0.0001 gives -80
		// dB, the reason the range floor is above zero.
		volumeReal = Mathf.Clamp(20 * Mathf.Log10(volumeMusic), -80f, 20f);
	}
}
