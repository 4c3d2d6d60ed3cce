/*
 * Turns off root motion on the Animator and sends SetPhysicCharacter with true to every script on
 * its GameObject. This happens on state entry, or on state exit when setAtExit is set.
 */
using UnityEngine;

public class AnimState_SetPhysicMotion : StateMachineBehaviour
{
    public bool setAtExit;
    public override void OnStateEnter(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( !setAtExit )
        {
            _anim.applyRootMotion = false;
            _anim.SendMessage( "SetPhysicCharacter", true);
        }

    }

    public override void OnStateExit(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( setAtExit )
        {
            _anim.applyRootMotion = false;
            _anim.SendMessage( "SetPhysicCharacter", true);
        }
    }
}
