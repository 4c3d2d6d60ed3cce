/*
 * Sets the character controller's isInputAvailable flag to inputsEnabled on state entry, or on
 * state exit when setAtExit is true.
 */
using UnityEngine;

public class AnimState_SetEnabledInputs : StateMachineBehaviour
{
    public bool inputsEnabled;
    public bool setAtExit;
    
    public override void OnStateEnter(Animator anim, AnimatorStateInfo stateInf, int layerInx)
    {
        // Only one callback acts per instance, so blocking input for just the span of a state
        // takes two instances, one for each edge.
        if( !setAtExit )
        {
            CharMove_CharacterCtrl charMove = anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            charMove.isInputAvailable = inputsEnabled;
        }
    }

    public override void OnStateExit(Animator anim, AnimatorStateInfo stateInf, int layerInx)
    {
        if( setAtExit )
        {
            CharMove_CharacterCtrl charMove = anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            charMove.isInputAvailable = inputsEnabled;
        }
    }
}
