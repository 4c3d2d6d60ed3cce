/*
 * Switches the character controller's hand and foot triggers on or off when an Animator state is
 * entered, or when it is left if setAtExit is true. Each limb group is woken or put to sleep
 * independently, and both use the same delay.
 */
using UnityEngine;

public class AnimState_SetCharacterTriggers : StateMachineBehaviour
{
    public bool enabledFoots;
    public bool enabledHands;
    public float delay;
    public bool setAtExit; 
    public override void OnStateEnter(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( !setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            SetTriggers( charMove );
        }
    }

    public override void OnStateExit(Animator _anim, AnimatorStateInfo _stateInf, int _layerInx)
    {
        if( setAtExit )
        {
            CharMove_CharacterCtrl charMove = _anim.gameObject.GetComponent<CharMove_CharacterCtrl>();
            SetTriggers( charMove );
        }
    }

    /// <summary>
    /// Both triggers are always touched: a false flag calls SleepTrigger rather than leaving that
    /// trigger as it was.
    /// </summary>
    private void SetTriggers( CharMove_CharacterCtrl _charMove )
    {
        if( enabledHands )
            _charMove.handTrigger.WakeupTrigger( delay );
        else
            _charMove.handTrigger.SleepTrigger( delay );

        if( enabledFoots )
            _charMove.footTrigger.WakeupTrigger( delay );
        else
            _charMove.footTrigger.SleepTrigger( delay );
   }
}
