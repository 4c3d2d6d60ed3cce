/*
 * Editor helper for a box trigger volume. While the object is selected outside play mode, it
 * renames the object and sets its tag from triggerType, and it can create a child marker transform
 * at the trigger's origin. Its gizmo fills the box in a colour chosen by triggerType's integer
 * value and draws an orange sphere at the marker.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CharMove_Trigger : MonoBehaviour {

	/// <summary>
	/// Indexed by (int)triggerType, so every enum value must stay below the 16 entries here or
	/// drawing the gizmo throws.
	/// </summary>
	public static Color[] color = 
	{
			new Color(1.0f, 1.0f, 1.0f, 0.5f),
			new Color(0,1.0f,0.6f, 0.4f),
			new Color(1.0f,0,0.8f, 0.4f),
			new Color(0,1.0f,0.25f, 0.4f),
			new Color(1.0f,0,0.5f, 0.4f),
			new Color(0.65f,1.0f,0, 0.4f),
			new Color(1.0f,0,0.2f, 0.4f),
			new Color(0,0.5f,1.0f, 0.5f),
			new Color(0,0.8f,1.0f, 0.5f),
			new Color(0,0,0, 0.5f),
			new Color(0.7f,0.25f,1.0f, 0.4f),
			new Color(0,0.5f,1.0f, 0.5f),
			new Color(1, 0 ,0, 0.5f),
			new Color(1, 0 ,0, 0.5f),
			new Color(1, 0 ,0, 0.5f),
			new Color(0, 0.8f,1.0f, 0.5f),

	};

	public TriggerTag triggerType;
	public bool useIniPosForAnim;
	public Transform iniPosForAnim;

	void OnDrawGizmosSelected() {

		// Returning during play means names, tags and helper objects are only changed in the
		// editor.
		if(Application.isPlaying) return;
		if(triggerType == TriggerTag.none) return;

		name = "Trigger_" + triggerType.ToString();

		// The tag is written only when it differs. The "mt" + type tag must already be defined in
		// the project for the assignment to succeed.
		if(gameObject.tag != "mt" + triggerType.ToString()){
			gameObject.tag = "mt" + triggerType.ToString();
		}

		if(useIniPosForAnim){
			if(!iniPosForAnim){
				var ini = new GameObject("helper_IniPosForAnim");
				iniPosForAnim = ini.transform;
				iniPosForAnim.parent = transform;
				iniPosForAnim.localPosition = Vector3.zero;
			}
		}
	}
	
	void OnDrawGizmos() {

		Gizmos.color = color [(int)triggerType];

		if(iniPosForAnim) {
			Gizmos.color = new Color(1.0f, 0.6f, 0);
			Gizmos.DrawSphere(iniPosForAnim.position, 0.1f);
			Gizmos.color = color [
				(int)triggerType];
		
		} else if(useIniPosForAnim){
			// A missing marker while useIniPosForAnim is set turns the box red.
			Gizmos.color = Color.red;
		}

		var coll = GetComponent<BoxCollider>();
		
		Gizmos.matrix = transform.localToWorldMatrix;
		
		if(coll){
			if(!coll.enabled) return;
			// Drawing the gizmo forces the collider into trigger mode.
			coll.isTrigger = true;
			Gizmos.DrawCube(coll.center, coll.size);
			Gizmos.DrawWireCube(coll.center, coll.size);
		}
	}

	/// <summary>
	/// Creates the marker outside of gizmo drawing. It does nothing unless useIniPosForAnim is set
	/// and no marker exists yet.
	/// </summary>
	public void CreateHelper(){
		if(useIniPosForAnim){
			if(!iniPosForAnim){
				var ini = new GameObject("helper_IniPosForAnim");
				iniPosForAnim = ini.transform;
				iniPosForAnim.parent = transform;
				iniPosForAnim.localPosition = Vector3.zero;
			}
		}
	}
}
