/*
 * Runs a cannonball form built on AlienTransformation. After a 2 s intro with controls locked, it
 * fires the static OnAlienAttack event. It then handles ground dashes, air smashes that bounce off
 * the ground, jump and landing effects, breakable objects, and the change back to the previous
 * player. Start wires the component's events, and timed Invokes reverse the speed and collider
 * changes that the dash, smash and transform made. Rolling audio is muted while airborne and
 * restored on landing.
 */
using UnityEngine;

public class CannonballTrail : MonoBehaviour
{

    private AlienTransformation myAlien;


    [SerializeField]
    private GameObject BallTrail;
    [SerializeField]
    private SkinnedMeshRenderer cannonballRender;

    [SerializeField]
    private Collider heavyDestructorSmash;
    [SerializeField]
    private Collider heavyDestructorDash;


    public Animator animBall;



    [Range(0.5f,20f)]
    public float SmashValue = 6;
    public float SpeedAmount = 5;
    [Range(10f, 60f)]
    public float DashValue = 50f;

    [Range(0.05f,1f)]
    public float DashTime = 0.15f;

    private bool InDash;

    #region Effects
    [Header("Effects")]
    [SerializeField]
    private ParticleSystem prcleGroundSparks;

    [SerializeField]
    private AudioSource audioRoll;
    /// <summary>
    /// Captured in Start so landing can restore the starting level after jumps and falls set it to
    /// zero.
    /// </summary>
    private float iniVolume = 1f;

    [SerializeField]
    private ParticleSystem prcleDash;
    [SerializeField]
    private AudioClip audioDash;

    [SerializeField]
    private ParticleSystem prcleSmash;
    [SerializeField]
    private Audio_TriggerPlay audioSmash;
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
    private float trailLenght = 0.2f;
    [SerializeField]
    private TrailRenderer trailSpeed;
    [SerializeField]
    private Audio_ToneBursts detransformSecuence;

    [SerializeField]
    private AudioSource audioFx;
    #endregion

    void Start()
    {
        myAlien = GetComponent<AlienTransformation>();

        if (audioRoll)
            iniVolume = audioRoll.volume;


        myAlien.OnJump += () => {
            animBall.SetInteger("AnimState", (int)AlienAnimState.Jump);
            if (prcleJump)
                prcleJump.Play();

            if (prcleGroundSparks)
                prcleGroundSparks.Stop();

            if (audioJump)
                PlayAudioEffect(audioJump,0.7f,2f);

            audioRoll.volume = 0f;
        };
        myAlien.OnSwipDown += () =>
        {
            if (myAlien.IsAirForce)
            {
                myAlien.tag = "PlayerPower";
                // The tag goes back to "Player" in RestoreMovement, and the trail is cut in
                // OnCollisionEnter once the smash lands.
                animBall.SetInteger("AnimState", 10);
                trailSpeed.time = trailLenght;
                if (audioAirSmash)
                    PlayAudioEffect(audioAirSmash, 1f, 1f);
            }
            else
            {
                OnDash();
            }
        };

        myAlien.OnLandig += () =>
        {
            animBall.SetInteger("AnimState", (int)AlienAnimState.Run);

            if (prcleLanding)
                prcleLanding.Play();

            if (prcleGroundSparks)
            {
                prcleGroundSparks.Clear();
                prcleGroundSparks.Play();
            }

            if (audioLanding)
                PlayAudioEffect(audioLanding, 0.5f, 2f);

            audioRoll.volume = iniVolume;
        };
        myAlien.OnFall += () =>
        {
            if (prcleGroundSparks)
                prcleGroundSparks.Stop();

            audioRoll.volume = 0f;
        };

        AlienTransformation.OnAlienAttack += BallTrailTransform;


        myAlien.NullControls = true;
        prcleGroundSparks.startSize = 0.1f;
        // The lock set here is lifted again by OnCannonballTransform or ReturnToBen.
        Invoke("TransformImmediatly", 2);
    }
    void TransformImmediatly()
    {
        // This component is itself subscribed to the event, so the call reaches
        // BallTrailTransform, which sets Attacking and plays animation 11; any other subscriber
        // runs too.
        AlienTransformation.OnAlienAttack.Invoke();
    }

    void OnDash()
    {
        // Ignored while a dash runs or when off the ground, so dash speed boosts do not stack.
        if (InDash || !myAlien.groundDetect)
            return;

        if (heavyDestructorDash)
        {
            heavyDestructorDash.enabled = true;
        }

        InDash = true;

        // With the defaults DashValue 50 and DashTime 0.15, run speed is 50 higher for 0.15 s,
        // then OnFinishDash subtracts the same 50.
        myAlien.beastRunSpeed += DashValue;

        Invoke("OnFinishDash", DashTime);
        
        if (prcleDash)
        {
            prcleDash.Clear();
            prcleDash.Play();
        }

        // Sparks are drawn at 0.5 during a dash and at 0.1 otherwise.
        prcleGroundSparks.startSize = 0.5f;

        trailSpeed.time = trailLenght;
        if (audioDash)
            PlayAudioEffect(audioDash, 0.7f, 1f);
    }



    void OnFinishDash()
    {
        if (heavyDestructorDash)
            heavyDestructorDash.enabled = false;

        myAlien.beastRunSpeed -= DashValue;
        InDash = false;

        if (prcleDash)
            prcleDash.Stop();

        prcleGroundSparks.startSize = 0.1f;

        trailSpeed.time = 0f;
    }

    public void BallTrailTransform()
    {
        AlienTransformation.Attacking = true;
        myAlien.SetAnimation(11);
    }

    void OnCannonballTransform()
    {
        cannonballRender.enabled = false;
        BallTrail.SetActive(true);
        // Paired with Untransform, which removes the same SpeedAmount.
        myAlien.beastRunSpeed += SpeedAmount;
        myAlien.NullControls = false;
    }

    void Untransform()
    {
        cannonballRender.enabled = true;
        BallTrail.SetActive(false);
        myAlien.SetAnimation(14);
        myAlien.myAnim.Play("Cblt_Run");
        myAlien.beastRunSpeed -= SpeedAmount;

        AlienTransformation.Attacking = false;
        
     
        // Controls return and the player changes 2 s after the form is restored.
        Invoke("ReturnToBen",2f);
    }

    void ReturnToBen()
    {
        myAlien.NullControls = false;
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
                Invoke("Untransform", 0.5f);
                break;
        }
    }

    void OnCollisionEnter(Collision c)
    {
        // Outside an attack, touching anything just ends the air-force state.
        if (!AlienTransformation.Attacking)
        {
            myAlien.IsAirForce = false;
            return;
        }

        if (myAlien.IsAirForce)
        {
            Vector3 temp = myAlien.myRigid.velocity;

            myAlien.myRigid.velocity = Vector3.zero;
            // x velocity is kept while y and z are replaced, so with SmashValue 6 a hit while
            // moving at (2, -15, 8) leaves at (2, 6, 6), bouncing up and forward.
            temp.y = SmashValue;
            temp.z = SmashValue;

            myAlien.myRigid.velocity = temp;

            if (heavyDestructorSmash)
            {
                heavyDestructorSmash.enabled = true;
            }

            GM.instance.cameraPivot.Shake(1f, 0.25f);

            // Until RestoreMovement runs 0.2 s later IsAirForce stays set, so another collision in
            // that window repeats the bounce.
            Invoke("RestoreMovement", 0.2f);

            if (prcleSmash != null)
                prcleSmash.Play();

            trailSpeed.time = 0f;

            if (audioSmash)
                audioSmash.PlayAllClips();
        }
    }

    void RestoreMovement()
    {
        myAlien.tag = "Player";
        if (heavyDestructorSmash)
        {
            heavyDestructorSmash.enabled = false;
        }

        myAlien.IsAirForce = false;
    }

    void OnDestroy()
    {
        // The event is static, so without this it would keep calling into this component after
        // destruction.
        AlienTransformation.OnAlienAttack -= BallTrailTransform;

    }

    private void PlayAudioEffect(AudioClip clip, float volume = 1, float pitch = 1)
    {
        audioFx.pitch = pitch;
        audioFx.PlayOneShot(clip, volume);

    }

}
