/*
 * Alternates two obstacles and glides animObjct between a jump height and a slide height to match.
 * Each Toogle call flips toggle, activates one obstacle, hides the other, and starts a glide
 * lasting a fraction of periodTime. Start flips once. While a tagged collider is inside,
 * InvokeRepeating flips right away and then every periodTime seconds, and leaving stops it.
 * moveRoutine holds the running glide so that each flip replaces it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Trigger_ObstacleToggle : MonoBehaviour
{
	/// <summary>
	/// toggle is flipped before it is used, so a false inspector value shows obstacle1 after Start.
	/// </summary>
	public bool toggle;
	public GameObject obstacle1;
	public GameObject obstacle2;
	
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	[Tooltip("Player height to jump")]
	public float heightJump;
	
	[Tooltip("Player height to slide")]
	public float heightSlide = 1f;
	
	[Tooltip("Time to made a full movement between obstacles")]
	public float periodTime = 1f;
	
	public bool toggleAnimOrder;
	public Transform animObjct;
	
	[Range(0f, 1f)]
	public float animTimePercent = 0.15f;
	
	/// <summary>
	/// play keeps a second tagged collider from starting another repeat.
	/// </summary>
	private bool play;
	private Coroutine moveRoutine;
	
	void Start()
	{
		Toogle();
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
			// Cancelling first ensures no earlier repeat keeps running alongside the new one.
			CancelInvoke("Toogle");
			InvokeRepeating("Toogle", 0f, periodTime);
		}
	}
	
	void OnTriggerExit(Collider _coll)
	{
		if(!_coll.CompareTag(affectableTag))
			return;
		if(play)
		{
			CancelInvoke("Toogle");
			play = false;
		}
	}
	
	void Toogle()
	{
		toggle = !toggle;
		obstacle1.SetActive(toggle);
		obstacle2.SetActive(!toggle);
		
		// Heights are measured from this trigger's y, and animObjct keeps its x and z. Slide
		// height is the default; jump height replaces it for one state. With toggleAnimOrder
		// false, toggle true slides and false jumps, and setting it true swaps them.
		Vector3 oPos = new Vector3(animObjct.position.x, transform.position.y + heightSlide, animObjct.position.z);
		
		if(toggleAnimOrder)
		{
			if(toggle)
				oPos = new Vector3(animObjct.position.x, transform.position.y + heightJump, animObjct.position.z);
		}
		else
		{
			if(!toggle)
				oPos = new Vector3(animObjct.position.x, transform.position.y + heightJump, animObjct.position.z);
		}
		// An earlier move still running is stopped by its handle, so only this one moves the object.
		if(moveRoutine != null) this.StopCoroutine(moveRoutine);
		// With periodTime 1 and animTimePercent 0.15, each glide takes 0.15 seconds.
		moveRoutine = this.StartCoroutine(GoPosition(animObjct, animObjct.position, oPos, periodTime * animTimePercent));
		
	}
	
	IEnumerator GoPosition(Transform transf, Vector3 from, Vector3 to, float time)
	{
		float elapsedTime = 0;
		// The loop runs one frame past time, so the last Lerp gets t of at least 1. Lerp clamps t,
		// so the object ends exactly at to.
		while(elapsedTime <= time + Time.deltaTime)
		{
			transf.position = Vector3.Lerp(from, to, elapsedTime / time);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Ctrl_Toogle";
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0.5f, 0f, 0.5f);
		BoxCollider box = GetComponent<BoxCollider>();
		Gizmos.matrix = transform.localToWorldMatrix;
		if(box)
		{
			if(!box.enabled) { return; }
			// Unlike the sibling triggers, isTrigger is forced only while playing.
			if(Application.isPlaying) { box.isTrigger = true; }
			Gizmos.DrawCube(box.center, box.size);
			Gizmos.DrawWireCube(box.center, box.size);
		}
	}
}
