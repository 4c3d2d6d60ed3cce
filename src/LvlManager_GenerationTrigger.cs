/*
 * Adds one level segment through the shared generator each time a collider tagged Player enters
 * this trigger.
 */
using UnityEngine;

public class LvlManager_GenerationTrigger : MonoBehaviour
{
    [HideInInspector]
    public LvlManager_SegmGenerator generator;

	void Awake ()
    {
	
    }
	

	void Update () 
    {
	
	}


    void OnTriggerEnter(Collider _coll)
    {
        if(_coll.gameObject.CompareTag("Player"))
        {
            LvlManager_SegmGenerator.modules.AddSegment();
        }
    }

}
