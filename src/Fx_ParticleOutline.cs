/*
 * Gives a particle system and its outline systems one shared random seed, so the outline particles
 * match the main ones, and can start playback in Start.
 */
using UnityEngine;

public class Fx_ParticleOutline : MonoBehaviour 
{
	public bool playOnStart = false;
	[SerializeField]
	ParticleSystem[] outlineParticle;
	ParticleSystem normalParticle;

	uint sharedRSeed;

	void Awake()
	{
		normalParticle = GetComponent<ParticleSystem>();
	}

	void Start () 
	{
		SetRandomSeed();
		if(playOnStart)
			normalParticle.Play();
	}
	void Update () 
	{
		if(	Input.GetKeyDown(KeyCode.K) )
			normalParticle.Play();

		if ( Input.GetKeyDown(KeyCode.L) )
			normalParticle.Stop();

		if( Input.GetKeyDown(KeyCode.J) )
			normalParticle.Clear();
    }

	void SetRandomSeed()
	{
		// One seed from 2 to 99 goes to the main system and every outline system, since the int
		// Range excludes 100.
		sharedRSeed = (uint)Random.Range(2, 100);
		normalParticle.randomSeed = sharedRSeed;
		for (int i = 0; i < outlineParticle.Length; i++)
		{
			outlineParticle[i].randomSeed = sharedRSeed;
		}

		normalParticle.gameObject.SetActive(false);
		normalParticle.gameObject.SetActive(true);
	}
}
