/*
 * When a collider carrying an EnemyDog enters, slows the dog for toStopTime. With
 * validateOnTriggerStay, it repeats every physics step while the dog stays inside.
 */
using UnityEngine;

public class Trigger_StopDog : MonoBehaviour
{
	public float toStopTime = 3.0f;
	
	public bool validateOnTriggerStay;
	
	void OnTriggerEnter(Collider _coll)
	{
		// The found component only gates the call. SlowDown is invoked on the static
		// EnemyDog.iADog.
		EnemyDog dogRet = _coll.GetComponent<EnemyDog>();
		if(dogRet != null)
			EnemyDog.iADog.SlowDown(toStopTime);

	}
	
	void OnTriggerStay(Collider _coll)
	{
		if(!validateOnTriggerStay)
			return;
		
		EnemyDog dogRet = _coll.GetComponent<EnemyDog>();
		if(dogRet != null)
			EnemyDog.iADog.SlowDown(toStopTime);
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Tigger_StopDog";
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 0.2f, 0.5f, 0.5f);
		BoxCollider box = GetComponent<BoxCollider>();
		Gizmos.matrix = transform.localToWorldMatrix;
		if(box)
		{
			if(!box.enabled) { return; }
			box.isTrigger = true;
			Gizmos.DrawCube(box.center, box.size);
			Gizmos.DrawWireCube(box.center, box.size);
		}
	}
}
