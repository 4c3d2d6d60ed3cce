using UnityEngine;

/// <summary>
/// Pooled bullet: any trigger contact returns it to the pool by freezing and deactivating it.
/// </summary>
public class Bullet : MonoBehaviour {

	Rigidbody rigid;

	public UnityEngine.Audio.AudioMixerGroup weaponAudioGroup;
	public AudioClip audioImpact;

	// Use this for initialization
	void Start () {
		rigid = GetComponent<Rigidbody> ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnTriggerEnter ()
	{
		// Velocity is zeroed and the body made kinematic so the next Fire starts from rest.
		rigid.velocity = Vector3.zero;
		rigid.isKinematic = true;
		gameObject.SetActive (false);
		PlaySound.PlayRandomPitch(weaponAudioGroup, audioImpact, 1, 1.5f,0.5f);
	}
}
