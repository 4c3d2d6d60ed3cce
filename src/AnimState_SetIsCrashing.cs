/*
 * Writes isCrashingValue into the character controller's isCrashing field when the Animator state
 * starts, or when it ends if setAtExit is set.
 */
using UnityEngine;

public class AnimState_SetIsCrashing : StateMachineBehaviour
{
    public bool isCrashingValue;
    public bool setAtExit;

    public override void OnStateEnter( Animator _anim, AnimatorStateInfo _stateInf, int _layerInx )
    {
        if( !setAtExit )
        {
            // The state's Animator must share its GameObject with CharMove_CharacterCtrl, and the
            // lookup repeats on each entry.
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            charMove.isCrashing = isCrashingValue;
        }
    }

    public override void OnStateExit( Animator _anim, AnimatorStateInfo _stateInf, int _layerInx )
    {
        if( setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            charMove.isCrashing = isCrashingValue;

        }
    }
}
