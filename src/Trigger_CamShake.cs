/*
 * Shakes the game manager's camera pivot when a tagged collider enters this box, with either a
 * curve-shaped or a plain shake. The bussy flag blocks further shakes until a tagged collider
 * leaves. The editor gizmo draws the box in magenta.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Trigger_CamShake : MonoBehaviour
{
	public bool useCurve;
	
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	public float shakeDuration = 0.2f, shakeAmplitude = 0.2f;
	public AnimationCurve shakeCurve;

	private bool bussy;
	
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
	
	void OnTriggerEnter(Collider _coll)
	{
		// Untagged colliders and scenes without a camera pivot are ignored, but GM.instance itself
		// has to exist.
		if(!_coll.CompareTag(affectableTag) || GM.instance.cameraPivot == null)
			return;
		if(!bussy)
		{
			bussy = true;
			if(useCurve)
				GM.instance.cameraPivot.Shake(shakeCurve, shakeDuration, shakeAmplitude);
			else
				GM.instance.cameraPivot.Shake(shakeDuration, shakeAmplitude);
		}
	}
	
	/// <summary>
	/// Clearing bussy on exit re-arms the trigger for the next entry.
	/// </summary>
	void OnTriggerExit(Collider _coll)
	{
		if(!_coll.CompareTag(affectableTag))
			return;
		if(bussy)
		{
			bussy = false;
		}
	}
	
	void OnDrawGizmosSelected()
	{
		// Only in edit mode, selecting the object resets its name.
		if(Application.isPlaying) { return; }
		gameObject.name = "Trigger_CamShake";
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		BoxCollider box = GetComponent<BoxCollider>();
		Gizmos.matrix = transform.localToWorldMatrix;
		if(box)
		{
			if(!box.enabled) { return; }
			// Each gizmo draw forces the collider to be a trigger, so the box never blocks
			// movement even if the inspector box is unchecked.
			box.isTrigger = true;
			Gizmos.DrawCube(box.center, box.size);
			Gizmos.DrawWireCube(box.center, box.size);
		}
	}
}
