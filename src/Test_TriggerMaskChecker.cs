/*
 * Every frame, copies whether each trigger tag is active on this object's character controller
 * into public flags, which the Inspector then shows.
 */
using UnityEngine;

public class Test_TriggerMaskChecker : MonoBehaviour
{
    public bool mtLowJump;
    public bool mtLowJump_Fail;
    public bool mtMediumJump;
    public bool mtMediumJump_Fail;
    public bool mtHighJump;
    public bool mtHighJump_Fail;
    public bool mtEdgeUp;
    public bool mtEdgeFall;
    public bool mtAbyss;
    public bool mtSlideRamp;
	public bool mtCanopyBar;

    private CharMove_CharacterCtrl charMove;

	void Start ()
    {
        // The controller must be on the same object, or every Update fails on a null reference.
        charMove = GetComponent<CharMove_CharacterCtrl>();
	}
	

	void Update () 
    {
        // Each flag mirrors one TriggerTag value, so watching another tag needs both a field and a
        // line here.
        mtLowJump = charMove.IsTriggerActive(TriggerTag.LowJump);        
        mtLowJump_Fail = charMove.IsTriggerActive(TriggerTag.LowJump_Fail);
        mtMediumJump = charMove.IsTriggerActive(TriggerTag.MediumJump);        
        mtMediumJump_Fail = charMove.IsTriggerActive(TriggerTag.MediumJump_Fail);
        mtHighJump = charMove.IsTriggerActive(TriggerTag.HighJump);
        mtHighJump_Fail = charMove.IsTriggerActive(TriggerTag.HighJump_Fail);
        mtEdgeUp = charMove.IsTriggerActive(TriggerTag.EdgeUp);
        mtEdgeFall = charMove.IsTriggerActive(TriggerTag.EdgeFall);
        mtAbyss = charMove.IsTriggerActive(TriggerTag.Abyss);
        mtSlideRamp = charMove.IsTriggerActive(TriggerTag.SlideRamp);
		mtCanopyBar = charMove.IsTriggerActive(TriggerTag.CanopyBar);
	}
}
