/*
 * Sets the input state of whatever enters: enableInputs goes straight to a CharMove_CharacterCtrl,
 * and its inverse goes to an AlienTransformation's NullControls. No tag is checked, so any
 * collider with those components is affected. With validateOnTriggerStay, the same values are
 * written again on every physics step while the object stays inside, which overrides changes made
 * elsewhere.
 */
using UnityEngine;

public class Trigger_LockPlayerInputs : MonoBehaviour
{
	[Tooltip("Player tag")]
	public string affectableTag = "Player";
	
	public bool enableInputs, validateOnTriggerStay;
	
	void OnTriggerEnter(Collider _coll)
	{
		// The two components are checked separately, so an object that carries both has both set.
		CharMove_CharacterCtrl character = _coll.GetComponent<CharMove_CharacterCtrl>();
		if(character != null)
			character.inputsEnabled = enableInputs;

		AlienTransformation alien = _coll.GetComponent<AlienTransformation>();
		if(alien != null)
			alien.NullControls = !enableInputs;
	}
	
	void OnTriggerStay(Collider _coll)
	{
		// Without this flag, only the entry step applies the values.
		if(!validateOnTriggerStay)
			return;
		CharMove_CharacterCtrl character = _coll.GetComponent<CharMove_CharacterCtrl>();
		if(character != null)
			character.inputsEnabled = enableInputs;

		AlienTransformation alien = _coll.GetComponent<AlienTransformation>();
		if(alien != null)
			alien.NullControls = !enableInputs;
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
		gameObject.name = "Tigger_LockInput";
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
