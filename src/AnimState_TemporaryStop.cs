/*
 * Triggers a temporary stop on the character controller from an Animator state, in one of three
 * modes. It acts on entry, or on exit as setAtExit chooses.
 */
using UnityEngine;

public class AnimState_TemporaryStop : StateMachineBehaviour
{
    /// <summary>
    /// Request calls RequestTemporaryStop with stopSpeed and recoverSpeedTime, AfterRequest calls
    /// StartTemporaryStop alone, and Immediate calls both. Splitting them lets one state make the
    /// request and a later state start the stop.
    /// </summary>
    public enum RequestStopMode
    {
        Request,
        AfterRequest,
        Immediate
    }

    public float stopSpeed;
    public float recoverSpeedTime;
    public bool setAtExit;
    public AnimState_TemporaryStop.RequestStopMode executeMode;

    public override void OnStateEnter(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( !setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            TemporaryStop( charMove );
        }
    }

    public override void OnStateExit(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            TemporaryStop( charMove );
        }
    }

    private void TemporaryStop( CharMove_CharacterCtrl charMove )
    {
        if( executeMode == AnimState_TemporaryStop.RequestStopMode.Request )
            charMove.RequestTemporaryStop( stopSpeed, recoverSpeedTime );

        // StartTemporaryStop takes no arguments, so in this mode stopSpeed and recoverSpeedTime go
        // unused.
        if( executeMode == AnimState_TemporaryStop.RequestStopMode.AfterRequest )
            charMove.StartTemporaryStop();

        if( executeMode == AnimState_TemporaryStop.RequestStopMode.Immediate )
        {
            // The request comes before the start, the same order as a split Request followed by
            // AfterRequest.
            charMove.RequestTemporaryStop( stopSpeed, recoverSpeedTime );
            charMove.StartTemporaryStop();
        }
    }
}
