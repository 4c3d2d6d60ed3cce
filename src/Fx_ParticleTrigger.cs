/*
 * Starts the listed particle systems when a collider with the chosen tag enters the trigger and,
 * if stopAtExit is set, stops them on exit. On GM's continue event all of them are stopped and
 * cleared. Null slots in the array are skipped in each loop.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Fx_ParticleTrigger : MonoBehaviour 
{
	//change on String Tag
	public string affectableTag = "Player";
	public ParticleSystem[] particles;
	public bool stopAtExit = false;

	void Start () 
	{
		GM.OnContinue += ResetParticles;
	}

	void OnDestroy()
	{
		GM.OnContinue -= ResetParticles;
	}
	void Update () {
	
	}

	void OnTriggerEnter(Collider _coll)
	{
		if(_coll.CompareTag(affectableTag))
		{
			for (int i = 0; i < particles.Length; i++)
			{
				if(particles[i])
					particles[i].Play();
			}
		}
	}

	void OnTriggerExit(Collider _coll)
	{
		if(!stopAtExit)
			return;

		if(_coll.CompareTag(affectableTag))
		{
			for (int i = 0; i < particles.Length; i++)
			{
				if(particles[i])
					particles[i].Stop();
			}
		}
	}

	public void ResetParticles()
	{
		for (int i = 0; i < particles.Length; i++)
		{
			if(particles[i])
			{
				particles[i].Stop();
				particles[i].Clear();
			}
		}
    }
}
