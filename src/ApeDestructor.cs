/*
 * Drives an ape form's dash and ground smash on top of an AlienTransformation component, and plays
 * its jump, landing, footstep and untransform effects. Start subscribes to that component's
 * events. A swipe down on the ground starts a timed dash. In the air it switches animation, and
 * the next collision raises ApeSmashAttack, which runs ApeSmash. Delayed Invokes end each phase,
 * and the phases share the static Attacking flag, the object's tag ("PlayerPower" while hitting,
 * "Player" otherwise), beastRunSpeed and the destructor colliders.
 */
using UnityEngine;






public class ApeDestructor : MonoBehaviour
{

    private AlienTransformation myAlien;

    public System.Action ApeSmashAttack;

    //smash trigger
    [SerializeField]
    private  Collider SmashTrigger;

    [SerializeField]
    private Collider heavyDestructorSmash;
    [SerializeField]
    private Collider heavyDestructorDash;

    [Range(0.0f, 20f)]
    public float dashSpeed = 10;


    private bool isDash;

    #region Effects
    [Header("Effects")]
    [SerializeField]
    private Fx_AnimEffect smashEffect;
    [SerializeField]
    private Fx_AnimEffect dashEffect;

    [SerializeField]
    private AudioClip audioFootStep;

    [SerializeField]
    private AudioClip audioAirSmash;

    [SerializeField]
    private ParticleSystem prcleJump;
    [SerializeField]
    private AudioClip audioJump;

    [SerializeField]
    private ParticleSystem prcleLanding;
    [SerializeField]
    private AudioClip audioLanding;
    [SerializeField]
    private Audio_ToneBursts detransformSecuence;

    [SerializeField]
    private AudioSource audioFx;
    #endregion
    void Start()
    {
        myAlien = GetComponent<AlienTransformation>();

        myAlien.OnJump += () =>
        {
            if (prcleJump)
                prcleJump.Play();

            if (audioJump)
                PlayAudioEffect(audioJump, 0.7f, 2f);
        };

        myAlien.OnLandig += () =>
        {
            if (prcleLanding)
                prcleLanding.Play();

            if (audioLanding)
                PlayAudioEffect(audioLanding, 0.8f, 2f);
        };

        myAlien.OnSwipDown += () =>
        {
            // A dash still running blocks a new one; the flag is static, so it is shared by all
            // instances.
            if (AlienTransformation.Attacking)
                return;

            AlienTransformation.Attacking = true;
            if (!myAlien.IsAirForce)
            {
                myAlien.SetAnimation(12);
                // dashSpeed is added here and removed by OnFinishDash 0.25 s later, so with
                // dashSpeed 10 the run speed is 10 higher for a quarter second and then back to
                // where it was.
                myAlien.beastRunSpeed += dashSpeed;
                heavyDestructorDash.enabled = true;
                dashEffect.Play();

                isDash = true;
                myAlien.tag = "PlayerPower";
                if (IsInvoking("OnFinishDash"))
                    CancelInvoke("OnFinishDash");

                Invoke("OnFinishDash", 0.25f);
            }
            else
            {
                if(audioAirSmash)
                    PlayAudioEffect(audioAirSmash, 1f, 1f);
                myAlien.tag = "PlayerPower";
                myAlien.SetAnimation(15);
                // The air branch frees Attacking at once, but the "PlayerPower" tag stays until
                // EndSmash resets it after the landing smash.
                AlienTransformation.Attacking = false;
            }
        };

        ApeSmashAttack += ApeSmash;
    }
   

    public void OnFinishDash()
    {
        // Only the speed boost ends here; Attacking, the dash collider and the tag are kept
        // another 0.25 s until FinishDash, so the dash attack lasts 0.5 s in all.
        myAlien.beastRunSpeed -= dashSpeed;

        if (IsInvoking("FinishDash"))
            CancelInvoke("FinishDash");

        Invoke("FinishDash", 0.25f);
    }
    void FinishDash()
    {
        AlienTransformation.Attacking = false;
        heavyDestructorDash.enabled = false;
        myAlien.tag = "Player";
        isDash = false;
        myAlien.SetAnimation((int)AlienAnimState.Run);
    }




    public void ApeSmash()
    {
        myAlien.SetAnimation(16);
        smashEffect.Play();
        GM.instance.cameraPivot.Shake(0.3f, 0.8f);

        if(SmashTrigger)
        {
            SmashTrigger.enabled = true;
        }

        heavyDestructorSmash.enabled = true;


        if (IsInvoking("EndSmash"))
            CancelInvoke("EndSmash");

        // The smash colliders stay enabled for exactly as long as the smash effect lasts.
        Invoke("EndSmash",smashEffect.duration);
    }
    void EndSmash()
    {
        myAlien.tag = "Player";
        if (SmashTrigger)
        {
            SmashTrigger.enabled = false;
        }

        heavyDestructorSmash.enabled = false;
    }

    void Untransform()
    {
        if (GM.ChangePlayer != null)
            GM.ChangePlayer.Invoke();
    }

    void OnTriggerEnter(Collider _Coll)
    {
        switch (_Coll.gameObject.tag)
        {
            case "BreakableObject":
                _Coll.transform.GetComponent<BreakeableObject>().Detonate();
                break;
            case "Untransform":
                myAlien.NullControls = true;
                if (detransformSecuence)
                    detransformSecuence.PlayAllClips();
                Invoke("Untransform", 1.5f);
                break;
        }
    }
    void OnCollisionEnter(Collision c)
    {
        // IsAirForce is read before it is cleared below, so one airborne swipe gives at most one
        // smash, and other collisions only clear the flag.
        if (myAlien.IsAirForce && ApeSmashAttack!=null)
            ApeSmashAttack.Invoke();

        myAlien.IsAirForce = false;

    }

    public void StepEvent()
    {
        if (audioFootStep)
            PlayAudioEffect(audioFootStep, UnityEngine.Random.Range(0.8f, 1f) * 0.55f, 1f + UnityEngine.Random.Range(0, 5) * 0.2f);
    }

    private void PlayAudioEffect(AudioClip clip, float volume = 1, float pitch= 1)
    {
        audioFx.pitch = pitch;
        audioFx.PlayOneShot(clip, volume);
        
    }



}
