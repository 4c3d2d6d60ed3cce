/*
 * Ends the run when a Player-tagged or PlayerPower-tagged collider touches this box. It calls
 * GM.PlayerLose when that has a subscriber, and otherwise reloads the current scene.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Trigger_EndGame : MonoBehaviour
{
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	void OnTriggerEnter(Collider _coll)
	{
		// Colliders that are themselves triggers are skipped, so only the solid colliders of those
		// objects end the game.
		if((!_coll.CompareTag(affectableTag) && !_coll.CompareTag("PlayerPower")) || _coll.isTrigger)
			return;
		if(GM.PlayerLose != null)
			GM.PlayerLose();
		else
			Application.LoadLevel(Application.loadedLevelName);
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Trigger_EndGame";
	}
	
	void OnDrawGizmos()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		if(box)
		{
			// Unlike most sibling triggers, the gizmo draws even while the collider is disabled.
			box.isTrigger = true;
			Gizmos.DrawCube(box.center, box.size);
			Gizmos.DrawWireCube(box.center, box.size);
		}
	}
}
