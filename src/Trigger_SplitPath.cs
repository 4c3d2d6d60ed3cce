/*
 * Passing a Player-tagged collider through this box sets another collider's enabled flag to
 * enabledOnOff, switching a second trigger on or off.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Trigger_SplitPath : MonoBehaviour
{
	public Collider otherTrigger;
	public bool enabledOnOff;
	
	void OnTriggerEnter(Collider _coll)
	{
		// The tag is fixed and nothing happens on exit, so the state stays until another trigger
		// changes it.
		if(_coll.CompareTag("Player"))
			otherTrigger.enabled = enabledOnOff;
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Trigger_SplitPath";
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0.5f, 0f, 0.5f);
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
