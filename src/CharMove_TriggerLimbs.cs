/*
 * Limb collider that starts disabled and reports contacts through two delegates. Hand contacts
 * pass the touched object's CharMove_Trigger marker, which may be null, and wall contacts pass
 * null to the foot delegate. The Sleep and Wakeup overloads toggle the collider immediately or
 * after a delay.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CharMove_TriggerLimbs : MonoBehaviour {

	public delegate void OnTrigger(Transform transf);
	public OnTrigger triggerEnterHands;
	public OnTrigger triggerEnterFoots;

	Collider myColl;
	
	void Awake () {
		myColl = GetComponent<Collider>();
		SleepTrigger();
	}
	
	void OnTriggerEnter(Collider _coll) {
		if(triggerEnterHands!=null) {
			var trigger = _coll.GetComponentInChildren<CharMove_Trigger>();
			if(trigger) triggerEnterHands(trigger.iniPosForAnim);
		}
		
		if(triggerEnterFoots!=null && _coll.CompareTag("Wall")) {
			triggerEnterFoots(null);
		}
	}
	
	public void SleepTrigger(float delay){
		// Cancelling first keeps only the latest delayed request pending.
		CancelInvoke("SleepTrigger");
		Invoke("SleepTrigger", delay);
	}
	
	public void SleepTrigger(){
		myColl.enabled = false;
	}
	
	public void WakeupTrigger(float delay){
		CancelInvoke("WakeupTrigger");
		Invoke("WakeupTrigger", delay);
	}
	
	public void WakeupTrigger(){
		myColl.enabled = true;
	}
}
