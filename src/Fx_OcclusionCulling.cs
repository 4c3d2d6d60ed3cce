using UnityEngine;

public class Fx_OcclusionCulling : MonoBehaviour {
	ParticleSystem particles;

	// Use this for initialization
	void Start () {
		particles = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Particles only simulate while some camera can see this object's renderer.
	/// </summary>
	void OnBecameVisible()
	{
		particles.Play();
	}

	void OnBecameInvisible()
	{
		particles.Stop();
	}
}
