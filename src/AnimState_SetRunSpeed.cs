/*
 * Asks the character controller to change its run speed to newSpeed over fadeTime. The request
 * fires on entering the Animator state, or on leaving it when setAtExit is true. Both callbacks
 * share RequestSpeed, so the request is built in one place.
 */
using UnityEngine;

public class AnimState_SetRunSpeed : StateMachineBehaviour
{
    public float newSpeed;
    public float fadeTime;
    public bool setAtExit;

    public override void OnStateEnter(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( !setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            RequestSpeed( charMove );
        }
    }

    public override void OnStateExit(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            RequestSpeed( charMove );
        }
    }

    private void RequestSpeed( CharMove_CharacterCtrl charMove )
    {
        charMove.StartRunSpeedChange( newSpeed, fadeTime );
    }
}
