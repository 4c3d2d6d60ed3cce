/*
 * Does the reverse of the physics behaviour: it sends SetPhysicCharacter with false, then turns
 * Animator root motion back on. This happens at state entry, or at state exit with setAtExit.
 */
using UnityEngine;

public class AnimState_SetRootMotion : StateMachineBehaviour
{
    public bool setAtExit;
    public override void OnStateEnter(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( !setAtExit )
        {
            _anim.SendMessage( "SetPhysicCharacter", false);
            _anim.applyRootMotion = true;
        }

    }

    public override void OnStateExit(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( setAtExit )
        {
            _anim.SendMessage( "SetPhysicCharacter", false);
            _anim.applyRootMotion = true;
        }
    }
}
