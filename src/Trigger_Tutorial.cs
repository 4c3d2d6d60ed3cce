/*
 * When a character or alien enters, shows the configured tip and restores that object's controls
 * 0.8 seconds later. The delay is a LeanTween value tween whose completion callback does the
 * restore, running on LeanTween's estimated time rather than scaled time.
 */
using UnityEngine;

public class Trigger_Tutorial : MonoBehaviour
{
	public Tutorial.Tip tip;
	
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	void Start()
	{
	
	}
	
	void Update()
	{
	
	}
	
	void OnTriggerEnter(Collider _coll)
	{
		CharMove_CharacterCtrl character = _coll.GetComponent<CharMove_CharacterCtrl>();
		if(character != null)
		{
			LeanTween.value(gameObject, 0, 5, 0.8f).setUseEstimatedTime(true).setOnComplete(()=>
			{
				character.inputsEnabled = true;
			});
		}
		AlienTransformation alien = _coll.GetComponent<AlienTransformation>();
		if(alien != null)
		{
			// This cancels every tween on this object, including the character timer started
			// above. If an object carries both components, only the alien's controls are restored.
			if(LeanTween.isTweening(gameObject))
				LeanTween.cancel(gameObject);
			LeanTween.value(gameObject, 0, 5, 0.8f).setUseEstimatedTime(true).setOnComplete(()=>
			{
				alien.NullControls = false;
			});
		}
		if(character != null || alien != null)
			GM.instance.uiTutorial.Show(tip);
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		// In edit mode, the object is named from the tip value.
		gameObject.name = "Tigger_" + tip + "Tutorial";
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 1f, 0.8f, 0.5f);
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
