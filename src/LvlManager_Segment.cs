/*
 * Holds the trigger and the start and end pivots the segment generator uses to chain pieces.
 */
using UnityEngine;

public class LvlManager_Segment : MonoBehaviour 
{
    public LvlManager_GenerationTrigger generationTrigger;
    public Transform startPivot;
    public Transform endPivot;

	void Start () 
    {
	   
	}
	
	
	void Update () 
    {
	    
	}

}
