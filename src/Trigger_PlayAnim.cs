/*
 * Plays an animation on targetAnim when a Player-tagged or PlayerPower collider enters. It returns
 * the Animator to its "Resting" state and starting local position, raises onPlayAnim, then fires
 * setTriggerAnim at AnimationSpeed. With stopWithExit set, a tagged exit raises onStopAnim and
 * fires "Stop". GM.OnContinue calls ResetDycObject, which restores the animator and clears play so
 * the sequence can run again.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Trigger_PlayAnim : MonoBehaviour
{
	public Animator targetAnim;
	
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	public string setTriggerAnim = "Play";
	
	[Range(0.1f, 5f)]
	public float AnimationSpeed = 1f;
	
	// Activa el "stopParameter" cuando el collider exita, esto hace que se detenga la animacion.
	public bool stopWithExit = true;
	/// <summary>
	/// play blocks re-entry. With stopWithExit off, only a continue clears it.
	/// </summary>
	private bool play;
	private Vector3 iniLocalPos;
	
	void Start()
	{
		// Captured once and reused on every play and reset. targetAnim has to be assigned before
		// Start.
		iniLocalPos = targetAnim.transform.localPosition;
		// Registered on every Start and removed in OnDestroy.
		GM.OnContinue += ResetDycObject;
	}

	void OnDestroy()
	{
		GM.OnContinue -= ResetDycObject;
	}
	
	void OnTriggerEnter(Collider _coll)
	{
		// Entry accepts PlayerPower too, but exit checks only affectableTag, so a PlayerPower
		// collider leaving does not stop the animation.
		if(!_coll.CompareTag(affectableTag) && !_coll.CompareTag("PlayerPower"))
		   return;
		if(!play)
		{
			play = true;
			// Clearing a pending Stop first keeps a Stop left over from an earlier exit from
			// ending the new run.
			targetAnim.ResetTrigger("Stop");
			targetAnim.Play("Resting");
			targetAnim.transform.localPosition = iniLocalPos;
			
			PlayAnim();
		}
	}
	
	void OnTriggerExit(Collider _coll)
	{
		if(!_coll.CompareTag(affectableTag) || !stopWithExit)
			return;
		if(play)
		{
			play = false;
			StopAnim();
		}
	}
	
	public delegate void EventTrigger();
	public EventTrigger onPlayAnim;
	public EventTrigger onStopAnim;
	
	void PlayAnim()
	{
		if(onPlayAnim != null)
			onPlayAnim();
		targetAnim.speed = AnimationSpeed;
		targetAnim.SetTrigger(setTriggerAnim);
	}
	
	void StopAnim()
	{
		if(onStopAnim != null)
			onStopAnim();
		targetAnim.SetTrigger("Stop");
	}
	
	public void ResetDycObject()
	{
		play = false;
		// Both triggers are cleared so that neither one fires after the reset.
		targetAnim.ResetTrigger(setTriggerAnim);
		targetAnim.ResetTrigger("Stop");
		targetAnim.Play("Resting");
		targetAnim.transform.localPosition = iniLocalPos;
	}
	
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Trigger_PlayAnim";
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
