/*
 * Starts the game manager's slow-motion fade when a tagged collider enters. bussy allows one start
 * per entry and exit pair.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Trigger_SlowMotion : MonoBehaviour
{
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	public float slowDuration = 1f;
	public bool useSlowDuration;

	private bool bussy;
	
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
	
	void OnTriggerEnter(Collider _coll)
	{
		if(!_coll.CompareTag(affectableTag))
			return;
		if(!bussy)
		{
			bussy = true;
			// With useSlowDuration, the fade gets slowDuration and exit leaves it alone. Otherwise
			// the fade runs until the collider leaves.
			if(useSlowDuration)
				GM.instance.slowMotion.PlayFade(slowDuration);
			else
				GM.instance.slowMotion.PlayFade();
		}
	}
	
	void OnTriggerExit(Collider _coll)
	{
		if(!_coll.CompareTag(affectableTag))
			return;
		if(bussy)
		{
			bussy = false;
			if(!useSlowDuration)
				GM.instance.slowMotion.StopFade();
		}
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Tigger_SlowMotion";
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0f, 1f, 0.5f);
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
