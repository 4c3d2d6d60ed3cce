/*
 * When anything enters this trigger, each listed body stops being kinematic so physics takes over,
 * and any hinge on it is first anchored at the body's current position.
 */
using UnityEngine;

public class Test_TriggerActiveFall : MonoBehaviour 
{
    public Rigidbody[] rampFall;
	
	void Start () 
    {
	 
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnTriggerEnter()
    {
        for (int i = 0; i < rampFall.Length; i++)
        {
            if (rampFall[i] != null)
            {
                HingeJoint joint = rampFall[i].GetComponent<HingeJoint>();
                if (joint)
                    joint.connectedAnchor = rampFall[i].transform.position;

                rampFall[i].isKinematic = false;
            }
        }
    }

}
