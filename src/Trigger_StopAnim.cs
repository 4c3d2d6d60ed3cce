/*
 * When a tagged collider enters, raises onStopAnim and fires triggerStopParameter on targetAnim.
 * play limits this to once per entry and is cleared on exit.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Trigger_StopAnim : MonoBehaviour
{
	public Animator targetAnim;
	
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	public string triggerStopParameter = "Stop";
	
	private bool play;
	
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
		if(!play)
		{
			play = true;
			StopAnim();
		}
	}
	
	void OnTriggerExit(Collider _coll)
	{
		if(!_coll.CompareTag(affectableTag))
			return;
		if(play)
		{
			play = false;
		}
	}
	
	public delegate void EventTrigger();
	public EventTrigger onPlayAnim;
	public EventTrigger onStopAnim;

	void StopAnim()
	{
		if(onStopAnim != null)
			onStopAnim();
		// An Animator trigger stays set until a transition consumes it, so it can stop a later
		// state if no transition uses it now.
		targetAnim.SetTrigger(triggerStopParameter);
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Trigger_StopAnim";
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.8f, 0.5f, 0f, 0.5f);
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
