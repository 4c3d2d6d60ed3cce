/*
 * Pushes newAnimStateValue and setDelay into the CharMove_CharacterCtrl on the Animator's
 * GameObject. It does this once per state entry, or once per state exit when setAtExit is true.
 */
using UnityEngine;

public class AnimState_SetAnimState : StateMachineBehaviour
{
    public int newAnimStateValue;
    public float setDelay = 0;
    public bool setAtExit;

    public override void OnStateEnter( Animator _anim, AnimatorStateInfo _stateInf, int _layerInx )
    {
        if( !setAtExit )
        {
            // The Animator's GameObject must carry CharMove_CharacterCtrl, otherwise GetComponent
            // yields null and the call fails.
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            charMove.SetAnimState( newAnimStateValue, setDelay );
        }
    }

    public override void OnStateExit( Animator _anim, AnimatorStateInfo _stateInf, int _layerInx )
    {
        if( setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            charMove.SetAnimState( newAnimStateValue, setDelay );
        }
    }
}
