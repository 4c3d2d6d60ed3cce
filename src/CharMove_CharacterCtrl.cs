/*
 * Drives a physics-based runner on a Rigidbody. Update turns mouse swipes into pending jump or
 * slide requests; while grounded it rewrites the velocity along a slope-tilted forward direction
 * and then carries out those requests. Ground comes from OnCollisionStay, which tests contact
 * heights against groundFactor, or from a short raycast during a jump; both paths call Landing,
 * which re-measures the slope and clears the airborne flags. Tagged triggers on layer 8 set
 * matching mt* flags and triggerMask bits, and some of them start brake, crash, fall or climb
 * reactions that make the body kinematic through SetPhysicCharacter. Coroutines ease speed,
 * rotation, position and forced landings, and each one is held in a handle so that starting it
 * again stops the previous instance.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Character movement. Overcome obstacles, jump, slide...
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CharMove_CharacterCtrl : MonoBehaviour
{
    #region Public vars – debug
    [Space(10), Header("Movement setup"), Space(5)]
    public LayerMask    groundLayers = ~0;
    /// <summary>
    /// Multiplies the extra downward acceleration that Update adds on top of Rigidbody gravity
    /// while isPhysic is on; 0 removes that push.
    /// </summary>
    public float        gravityScale = 1;
    [Range(0,80)]
    public float        maxSlope = 45;
    /// <summary>
    /// Base speed: currRunSpeed starts at it and is reset to it, temporary stops ease back to it,
    /// and slide duration divides by it.
    /// </summary>
    public float        runSpeed = 5;
    public float        jumpUpImpulse = 5,
                        jumpFrontImpulse = 5;
    /// <summary>
    /// Slide length in units: a slide lasts slideDistance / runSpeed seconds, for example 5 / 5 = 1
    /// s, using the base speed rather than the current speed.
    /// </summary>
    public float        slideDistance = 5;
    /// <summary>
    /// A downward swipe in the air forces a landing only if ground lies within accelLandingHeight
    /// straight below; accelLandingSpeed is the extra acceleration ForceLanding then applies toward
    /// it.
    /// </summary>
    public float        accelLandingHeight = 8,
                        accelLandingSpeed = 70;
    /// <summary>
    /// Maps a slope angle in degrees to a speed factor. Running samples it at groundAngle.x and
    /// jumping at -groundAngle.x, so both signs of the angle are read.
    /// </summary>
    public AnimationCurve speedBySlope;

    [Space(10),Header("Character state"), Space(5)]
    public bool         isPhysic = true;
    private Color       stateColor = new Color(0, 0.8f, 1, 1);
    /// <summary>
    /// Raised by Landing only on the transition from airborne to grounded, not on every contact.
    /// </summary>
    public MoveEvent    OnGround;
    public Action<bool> OnSlide;
    public Action       OnJump;
    public Action       OnFootStep;
    public Action       OnForceLanding;
    public Action       OnHitHead;
    public Action       OnHitStand;
    public Action       OnEdgeUp;
    public static MoveEvent OnTransform, 
                            UnTransform;
    public static CrashEvent OnCrashSlide;
    public Action OnResetCharacter;

    /// <summary>
    /// Set true only by Landing; cleared by collision exit, by a stay frame without a low enough
    /// contact, by a jump, and by SetPhysicCharacter.
    /// </summary>
    public bool         inGround;
    public bool         isJumping;
    public bool         isSlidingDown;
    public bool         isSlidingRamp;
    public bool         isBraking;
    public bool         isFalling;
    public bool         isClimbing;
    public bool         isDefeated;
    public bool         isCrashing;
    public bool         isFailJump;
    public bool         isFailSlide;
    [Space(10)]
    public Collider     lastTriggerEnter;
    /// <summary>
    /// Bit n belongs to the nth tag in the enter checks, from mtLowJump at bit 0 to mtClimb at bit
    /// 14; it is set on enter and cleared on exit.
    /// </summary>
    public int          triggerMask;

    [Space(10), Header("Trigger flags")]
    [Space(5)]
    public bool         mtLowJump;
    public bool         mtLowJump_Fail;
    public bool         mtMediumJump;
    public bool         mtMediumJump_Fail;
    public bool         mtHighJump;
    public bool         mtHighJump_Fail;
    public bool         mtEdgeUp;
    public bool         mtEdgeFall;
    public bool         mtAbyss;
    public bool         mtSlideRamp;
    public bool         mtCanopyBar;
    public bool         mtCrash;
    public bool         mtCrashSlide;
    public bool         mtCrashObstacle;
    public bool         mtClimb;
    #endregion

    #region Private vars
    /// <summary>
    /// Swipe requests are stored here and consumed on the next grounded Update; queuing a jump
    /// drops a queued slide, and the reverse.
    /// </summary>
    private bool        jump = false;
    private bool        slideDown = false;
    /// <summary>
    /// Armed by RequestTemporaryStop, consumed by StartTemporaryStop, and discarded by
    /// StartRunSpeedChange.
    /// </summary>
    private bool        requestTempStop = false;
    private float       tempRunSpeed = 0;
    private bool        requestLose = false;
    private bool        loseForward = false;
    /// <summary>
    /// Only x is used: the slope pitch in degrees from CalculateGroundAngle. It is positive when
    /// the ground falls away ahead and negative when it climbs.
    /// </summary>
    public Vector3      groundAngle;
    /// <summary>
    /// Values last applied. Update re-tilts only when either one differs, which avoids restarting
    /// the rotation coroutine on every frame.
    /// </summary>
    private Vector3     oldGroundAngle;
    private bool        oldInGround;

    [Space(5), Space(5), Header("Advanced setup")]
    public bool         inputsEnabled = true;
    public bool         isInputAvailable = true;
    [SerializeField]
    private float       currRunSpeed = 5;
    /// <summary>
    /// Set by RequestTemporaryStop as the seconds taken to ease from tempRunSpeed back to runSpeed.
    /// </summary>
    private float       accelTime = 1;      //tiempo en volver a velocidad normal despues de una frenada
    [Range(0.001f, 2)][Tooltip("Valor para la deteccion del suelo")]
    public float        groundFactor = 0.4f;
    /// <summary>
    /// Cleared for 0.2 s after a jump or edge fall so the surface being left cannot land the
    /// character again at once; ActiveGroundDetect sets it back.
    /// </summary>
    private bool        groundDetect = true;
    /// <summary>
    /// OnCollisionStay divides by its radius, so the object needs a SphereCollider;
    /// RequireComponent enforces only the Rigidbody.
    /// </summary>
    private SphereCollider  collid;
    private Rigidbody       rigid;
    /// <summary>
    /// World forward pitched by groundAngle; ApplyRigidbodyAngle recomputes it, and both the run
    /// and jump velocities use it.
    /// </summary>
    private Vector3         dirForward = Vector3.forward;
    private Animator        animCtrl;
    /// <summary>
    /// Each handle lets a restart stop the running instance first, so two eases never write the
    /// same value at once.
    /// </summary>
    private Coroutine       fadeInRunRoutine,
                            animStateDelayRoutine,
                            forceLandingRoutine,
                            rigidRotRoutine;

    /// <summary>
    /// Their events call VerticalClimb (foot) and EdgeUp (hand), subscribed in Start; Start, the
    /// reset and AbyssFall dereference them.
    /// </summary>
    public CharMove_TriggerLimbs   handTrigger,
                                    footTrigger;
    /// <summary>
    /// Optional collider that is enabled only while a slide is active.
    /// </summary>
    public Collider                destroyer;
    #endregion

    // Input swipe variables
    private bool            fingerpress = true;
    /// <summary>
    /// Pointer travel in pixels, in any direction, before a press counts as a swipe; only the
    /// vertical sign then chooses up or down.
    /// </summary>
    [Range(1.0f, 50.0f)]
    [SerializeField]
    private float           minSwipeDistY = 20.0f;
    private Vector2         startPos;
    private bool            inputSlide = false;
     
    #region Builting func
    void Awake()
    {
        collid = this.GetComponent<SphereCollider>();
        rigid = this.GetComponent<Rigidbody>();
        animCtrl = this.GetComponent<Animator>();
    }

    void Start()
    {
        // Overrides the serialized currRunSpeed so every run begins at the base speed.
        currRunSpeed = runSpeed;
        footTrigger.triggerEnterFoots += VerticalClimb;
        handTrigger.triggerEnterHands += EdgeUp;
        // Kept off until a slide starts.
        if (destroyer) { destroyer.enabled = false; }
    }

    void Update()
    {
        // Applies any lose request posted by LoseFordward or LoseBackward at the start of the
        // frame, accepting either direction.
        StartLose(true, true);

        if (isPhysic && isInputAvailable && inputsEnabled)
        {
            // Swipe detection
            if (Input.GetMouseButtonDown(0))
            {
                // A new press records where it started and re-arms the swipe; after one swipe
                // fires, fingerpress stays false until the next press.
                startPos = Input.mousePosition;
                fingerpress = true;
                inputSlide = false;
            }

            // Fires at most once per press, on the first frame the pointer is more than
            // minSwipeDistY pixels from its start.
            if (Input.GetMouseButton(0) && fingerpress == true && (Vector2.Distance(startPos, Input.mousePosition) > minSwipeDistY))
            {
                // Because the test is >=, a drag that moves only sideways counts as an up swipe.
                if (Input.mousePosition.y >= startPos.y)
                {
                    //Swipe UP
                    if (!isJumping && !isFalling)
                    {
                        // Queued only when not already jumping or falling; the jump itself happens
                        // on the next grounded frame.
                        jump = true;
                        slideDown = false;
                        //Tutorial stuff
                        if (GM.inTutorial)
                        {
                            Tutorial.ActionCallback(Tutorial.Tip.Jump);
                        }
                    }
                }
                else
                {
                    //Swipe DOWN
                    inputSlide = true;
                    //Tutorial stuff
                    if (GM.inTutorial)
                    {
                        Tutorial.ActionCallback(Tutorial.Tip.Slide);
                    }

                    // Uphill slopes steeper than 5 degrees block a swipe down; the swipe is still
                    // consumed, so a held finger does not repeat it every frame.
                    if (groundAngle.x < -5)
                    {
                        //no slide between derrape and ramp
                        fingerpress = false;
                        return;
                    }
                    
                    // In the air, a down swipe acts only when ground lies within
                    // accelLandingHeight below; otherwise it is consumed with no effect.
                    if (!inGround) //Accelerate until touch ground
                    {
                        RaycastHit hit;
                        if (Physics.Raycast(transform.position, Vector3.down, out hit, accelLandingHeight, groundLayers.value))
                        {
                            slideDown = true;
                            jump = false;
                            // Restarts ForceLanding toward the hit point; the coroutine ends at
                            // that height or once inGround becomes true.
                            if (forceLandingRoutine != null) StopCoroutine(forceLandingRoutine);
                            forceLandingRoutine = StartCoroutine(ForceLanding(rigid, transform.position, hit.point, accelLandingSpeed));
                            animCtrl.SetInteger("AnimState", 11);
                            if (OnForceLanding != null) { OnForceLanding(); }
                        }
                    }
                    else
                    {
                        // On the ground the slide is queued and starts in the grounded block of
                        // this same frame.
                        slideDown = true;
                        jump = false;
                    }
                }

                fingerpress = false;
            }
        }

        // All movement, and the extra gravity applied at the end of this block in the air and on
        // the ground, is skipped while the body is kinematic.
        if (isPhysic)
        {
            // While grounded, the whole velocity is rewritten every frame as dirForward ×
            // currRunSpeed × speedBySlope(groundAngle.x); speed 5 with a factor of 1.2 gives 6
            // along the tilted forward direction.
            if (inGround)
            {
                CalculateGroundAngle();

                // oldGroundAngle changes only here, while oldInGround is updated at the end of
                // every Update, so a landing alone also triggers a re-tilt.
                if (oldGroundAngle != groundAngle || oldInGround != inGround)
                {
                    // Downhill slopes steeper than 10 degrees mark a ramp slide, and any other
                    // angle clears it.
                    if (groundAngle.x > 10)
                    {
                        isSlidingRamp = true;
                    }
                    else if (groundAngle.x <= 10)
                    {
                        isSlidingRamp = false;
                    }

                    ApplyRigidbodyAngle();
                    oldGroundAngle = groundAngle;
                }

                //move in direction by ground angle
                rigid.velocity = dirForward * currRunSpeed * speedBySlope.Evaluate(groundAngle.x);

                //ejecutar los deslizamientos y los saltos en el momento que estan a ras del suelo (si se ejecuta en el OnTrigger, no acaba de coincidir el tiempo)
                if (slideDown)
                {
                    // A queued slide starts here rather than at swipe time, so it begins only on
                    // the ground; the flag is cleared first so it fires once.
                    slideDown = false;
                    animCtrl.SetInteger("AnimState", 10);

                    // Restarting the timer makes a second slide run its full length instead of
                    // ending on the first timer; 5 / 5 gives 1 s.
                    CancelInvoke("EndSlide");
                    Invoke("EndSlide", slideDistance / runSpeed);
                    isSlidingDown = true;

                    if (destroyer) { destroyer.enabled = true; }
                }

                //Jump
                if (jump && !isFalling)
                {
                    // The request is cleared before the mtLowJump_Fail check, so inside that
                    // trigger an up swipe is consumed without jumping.
                    jump = false;

                    if (mtLowJump_Fail) { return; }

                    // Ends any slide at once and cancels its timer, so the slide flag, OnSlide and
                    // the destroyer do not carry over into the jump.
                    CancelInvoke("EndSlide");
                    EndSlide();
                    animCtrl.SetInteger("AnimState", 20);
                    isJumping = true;
                    if (OnJump != null) { OnJump(); }
                    // Ground checks pause for 0.2 s so the contact being left does not land the
                    // character straight away.
                    groundDetect = false;
                    Invoke("ActiveGroundDetect", 0.2f); //tiempo minimo en aire antes de empezar a comprobar el suelo
                    // Replaces the run velocity with jumpUpImpulse along local up plus
                    // jumpFrontImpulse forward, scaled by the curve at the negated slope; 5 and 5
                    // with a factor of 1 give 5 up and 5 forward.
                    rigid.velocity = transform.up * jumpUpImpulse + dirForward * jumpFrontImpulse * speedBySlope.Evaluate(-groundAngle.x);

                    // Off ground (UpdateInGround becomes false)
                    inGround = false;

                    // Levels the body: groundAngle is zeroed and the rotation eases to zero pitch
                    // over 0.1 s while Run_GroundAngleX eases to 0.
                    groundAngle = Vector3.zero;
                    if (rigidRotRoutine != null) StopCoroutine(rigidRotRoutine);
                    rigidRotRoutine = StartCoroutine(GoRigidRot(rigid, rigid.rotation, Quaternion.Euler(groundAngle), animCtrl.GetFloat("Run_GroundAngleX"), groundAngle.x, 0.1f));
                }

                // OnSlide(true) is raised on every grounded frame of a slide, not only once at its
                // start.
                if (isSlidingDown && OnSlide != null) { OnSlide(true); }

                // Only AnimState 0 scales playback with speed, so currRunSpeed 3 plays at 0.5;
                // every other state plays at 1.
                if (animCtrl.GetInteger("AnimState") == 0)
                {
                    animCtrl.speed = currRunSpeed / 6; //originally running speed = 6
                }
                else
                {
                    animCtrl.speed = 1;
                }
            }
            else if (groundDetect & isJumping)
            {
                // Mid-jump landing check: a 0.1-unit ray along local down. A fall without
                // isJumping relies on OnCollisionStay alone.
                if (Physics.Raycast(transform.position, -transform.up, 0.1f, groundLayers.value))
                {
                    Landing();
                }
            }

            //Add some force when is grounded or not
            rigid.AddForce(Physics.gravity * gravityScale * Time.deltaTime, ForceMode.Acceleration);
        }

        // Stored every frame so the next frame can detect a change in ground state.
        oldInGround = inGround;
    }

    void OnDrawGizmos()
    {
        //gizmos state color
        if (requestLose) { stateColor = Color.red; }
        if (isDefeated) { stateColor = Color.black; }

        if (collid)
        {
            if (!isPhysic) //fantasma
            {
                Gizmos.color = new Color(0, 0, 0, 0.7f);
                Gizmos.DrawSphere(transform.position + transform.up * collid.radius, collid.radius);
            }
            Gizmos.color = stateColor;
            // Radius of the circle where the sphere, centred one radius above the pivot, crosses
            // the ground threshold plane at R·g: sqrt(R² − (R(1−g))²), so R 0.5 and g 0.4 give
            // 0.4.
            float r = Mathf.Sqrt((collid.radius * collid.radius) - (collid.radius * (1 - groundFactor)) * (collid.radius * (1 - groundFactor)));
            DGizmosUtilities.DGizmos.DrawWireDisc(transform.position + transform.up * collid.radius * groundFactor, transform.up, r);
        }
        else { collid = this.GetComponent<SphereCollider>(); }

        //debug info
        DGizmosSlide(this.transform.position + Vector3.up * 2 + Vector3.right * 2, Quaternion.Euler(0, -90, 0), 1.5f, currRunSpeed, 0, runSpeed);
    }
    #endregion

    /// <summary>
    /// On each stay frame the first contact low enough lands the character and returns; otherwise
    /// it is marked airborne. Nothing happens while groundDetect is off or physics is disabled.
    /// </summary>
    private void OnCollisionStay(Collision _hit)
    {
        Vector3 origin = Vector3.zero;

        if (groundDetect && isPhysic)
        {
            for (int i = 0; i < _hit.contacts.Length; i++)
            {
                //Collision normal scalar product
                origin = Vector3.Dot(_hit.contacts[i].point - transform.position, transform.up) * transform.up;

                // Contact height along up divided by radius: radius 0.5 with a contact 0.1 above
                // the pivot gives 0.2 < 0.4 and lands, while a contact at mid-height gives 1 and
                // counts as a wall.
                if (origin.magnitude / collid.radius < groundFactor)
                {
                    // A forced landing still pushing down is stopped once real contact arrives.
                    if (!inGround)
                    {
                        if (forceLandingRoutine != null) StopCoroutine(forceLandingRoutine);
                    }

                    Landing();
                    return;
                }
            }

            // A stay frame with only high contacts, such as a wall, marks the character airborne
            // even if ground was set earlier.
            inGround = false;
            stateColor = new Color(0, 0.8f, 1, 1);
        }
    }

    /// <summary>
    /// Any collider leaving clears ground, even if another is still touched; a later stay frame
    /// with a low contact sets it again.
    /// </summary>
    private void OnCollisionExit(Collision _hit)
    {
        inGround = false;
        stateColor = new Color(0, 0.8f, 1, 1);
    }

    #region Trigers
    /// <summary>
    /// Only layer 8 triggers count. The tags are tested independently, and each matching tag sets
    /// its flag and its bit.
    /// </summary>
    void OnTriggerEnter(Collider _coll)
    {
        if (_coll.gameObject.layer == 8)
        {
            // Stored before the tag checks, so Crash reads this same collider.
            lastTriggerEnter = _coll;

            if (_coll.CompareTag("mtLowJump"))
            {
                mtLowJump = true;
                triggerMask |= (1 << 0);
            }

            if (_coll.CompareTag("mtLowJump_Fail"))
            {
                mtLowJump_Fail = true;
                triggerMask |= (1 << 1);

                // No second crash while already crashing, defeated, kinematic or inside mtCrash.
                if (!mtCrash && !rigid.isKinematic && !isDefeated && !isCrashing)
                {
                    CrashJump();
                }
            }

            if (_coll.CompareTag("mtMediumJump"))
            {
                mtMediumJump = true;
                triggerMask |= (1 << 2);
            }

            if (_coll.CompareTag("mtMediumJump_Fail"))
            {
                mtMediumJump_Fail = true;
                triggerMask |= (1 << 3);

                // Locks input into a brake only when on foot, outside mtCrash, not in AnimState 23
                // and not defeated.
                if (!isJumping && !mtCrash && !isClimbing && animCtrl.GetInteger("AnimState") != 23 && !isDefeated)
                {
                    Brake();
                }
            }

            if (_coll.CompareTag("mtHighJump"))
            {
                mtHighJump = true;
                triggerMask |= (1 << 4);
            }

            if (_coll.CompareTag("mtHighJump_Fail"))
            {
                mtHighJump_Fail = true;
                triggerMask |= (1 << 5);

                // Same guard as the medium fail trigger.
                if (!isJumping && !mtCrash && !isClimbing && animCtrl.GetInteger("AnimState") != 23 && !isDefeated)
                {
                    Brake();
                }
            }

            if (_coll.CompareTag("mtEdgeUp"))
            {
                mtEdgeUp = true;
                triggerMask |= (1 << 6);
            }

            if (_coll.CompareTag("mtEdgeFall"))
            {
                mtEdgeFall = true;
                triggerMask |= (1 << 7);

                // Walking off an edge without jumping starts a fall with ground checks paused 0.2
                // s, so the edge contact does not land it again.
                if (!isJumping)
                {
                    isFalling = true;
                    groundDetect = false;
                    Invoke("ActiveGroundDetect", 0.2f); //tiempo minimo en aire antes de empezar a comprobar el suelo
                    animCtrl.SetInteger("AnimState", 1);
                }
            }

            if (_coll.CompareTag("mtAbyss"))
            {
                mtAbyss = true;
                triggerMask |= (1 << 8);

                AbyssFall();
            }

            if (_coll.CompareTag("mtSlideRamp"))
            {
                mtSlideRamp = true;
                triggerMask |= (1 << 9);
            }

            if (_coll.CompareTag("mtCanopyBar"))
            {
                mtCanopyBar = true;
                triggerMask |= (1 << 10);
            }

            if (_coll.CompareTag("mtCrash"))
            {
                mtCrash = true;
                triggerMask |= (1 << 11);

                if (!rigid.isKinematic && !isDefeated)
                {
                    Crash();
                }
            }

            if (_coll.CompareTag("mtCrashSlide"))
            {
                mtCrashSlide = true;
                triggerMask |= (1 << 12);

                // A slide passes under without a crash; any other running state crashes.
                if (!rigid.isKinematic && !isSlidingDown && !isDefeated && !isCrashing)
                {
                    CrashSlide();
                }
            }

            if (_coll.CompareTag("mtCrashObstacle"))
            {
                mtCrashObstacle = true;
                triggerMask |= (1 << 13);
            }

            if (_coll.CompareTag("mtClimb"))
            {
                mtClimb = true;
                triggerMask |= (1 << 14);

                // Reacts only while physics is on, outside mtCrash and in the air; on the ground
                // the flag alone is set.
                if (!rigid.isKinematic && !mtCrash)
                {
                    if (isJumping || isFalling)
                    {
                        //mid climb
                        if (!isDefeated)
                        {
                            animCtrl.SetInteger("AnimState", 23);
                        }
                    }
                }
            }
        }
    }

    void OnTriggerExit(Collider _coll)
    {
        if (_coll.gameObject.layer == 8)
        {
            if (_coll.CompareTag("mtLowJump"))
            {
                mtLowJump = false;
                // The check before the XOR keeps it from setting a bit that is already clear;
                // exiting bit 0 with mask 0b100 leaves 0b100.
                if (CharMove_CharacterCtrl.CheckCustomMask(0, triggerMask))
                {
                    triggerMask ^= (1 << 0);
                }
            }

            if (_coll.CompareTag("mtLowJump_Fail"))
            {
                mtLowJump_Fail = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(1, triggerMask))
                {
                    triggerMask ^= (1 << 1);
                }
            }

            if (_coll.CompareTag("mtMediumJump"))
            {
                mtMediumJump = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(2, triggerMask))
                {
                    triggerMask ^= (1 << 2);
                }
            }

            if (_coll.CompareTag("mtMediumJump_Fail"))
            {
                mtMediumJump_Fail = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(3, triggerMask))
                {
                    triggerMask ^= (1 << 3);
                }
            }

            if (_coll.CompareTag("mtHighJump"))
            {
                mtHighJump = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(4, triggerMask))
                {
                    triggerMask ^= (1 << 4);
                }
            }

            if (_coll.CompareTag("mtHighJump_Fail"))
            {
                mtHighJump_Fail = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(5, triggerMask))
                {
                    triggerMask ^= (1 << 5);
                }
            }

            if (_coll.CompareTag("mtEdgeUp"))
            {
                mtEdgeUp = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(6, triggerMask))
                {
                    triggerMask ^= (1 << 6);
                }
            }

            if (_coll.CompareTag("mtEdgeFall"))
            {
                mtEdgeFall = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(7, triggerMask))
                {
                    triggerMask ^= (1 << 7);
                }
            }

            if (_coll.CompareTag("mtAbyss"))
            {
                mtAbyss = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(8, triggerMask))
                {
                    triggerMask ^= (1 << 8);
                }
            }

            if (_coll.CompareTag("mtSlideRamp"))
            {
                mtSlideRamp = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(9, triggerMask))
                {
                    triggerMask ^= (1 << 9);
                }
            }

            if (_coll.CompareTag("mtCanopyBar"))
            {
                mtCanopyBar = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(10, triggerMask))
                {
                    triggerMask ^= (1 << 10);
                }
            }

            if (_coll.CompareTag("mtCrash"))
            {
                mtCrash = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(11, triggerMask))
                {
                    triggerMask ^= (1 << 11);
                }
            }

            if (_coll.CompareTag("mtCrashSlide"))
            {
                mtCrashSlide = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(12, triggerMask))
                {
                    triggerMask ^= (1 << 12);
                }
            }

            if (_coll.CompareTag("mtCrashObstacle"))
            {
                mtCrashObstacle = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(13, triggerMask))
                {
                    triggerMask ^= (1 << 13);
                }
            }

            if (_coll.CompareTag("mtClimb"))
            {
                mtClimb = false;
                if (CharMove_CharacterCtrl.CheckCustomMask(14, triggerMask))
                {
                    triggerMask ^= (1 << 14);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Invoked by name 0.2 s after a jump or edge fall and called directly when physics is enabled;
    /// SetPhysicCharacter(false) cancels a pending call.
    /// </summary>
    private void ActiveGroundDetect()
    {
         groundDetect = true;
    }

    #region ground auto angle
    /// <summary>
    /// Casts 0.52 units down from 0.02 above the pivot; groundAngle.x = 90 − the angle between hit
    /// normal and flat forward, so flat ground gives 0 and a normal leaning 20° forward (downhill)
    /// gives 20.
    /// </summary>
    private void CalculateGroundAngle()
    {
        RaycastHit hit;

        if (Physics.Raycast(transform.position + (transform.up * 0.02f), -Vector3.up, out hit, 0.52f, groundLayers.value))
        {
            // Flattened so the measure does not depend on the body's current pitch, which is
            // itself set from this angle.
            Vector3 fwd = Vector3.Scale(transform.forward, new Vector3(1, 0, 1)).normalized;
            Vector3 right = Vector3.Scale(transform.right, new Vector3(1, 0, 1)).normalized;

            Vector3 newAngle = new Vector3(90 - Vector3.Angle(hit.normal, fwd), 0,0);

            // Ignores jumps of 70° or more from the last value; a wall face whose normal points
            // back gives −90 from flat and is dropped. A missed ray also keeps the old value.
            if (Mathf.Abs(newAngle.x - groundAngle.x) < 70)
            {
                groundAngle = newAngle;
            }
        }
    }

    /// <summary>
    /// Starts a 0.1 s ease of the body pitch and of Run_GroundAngleX, but tilts dirForward at once
    /// so velocity follows the slope on this frame.
    /// </summary>
    private void ApplyRigidbodyAngle()
    {
        if (rigidRotRoutine != null) StopCoroutine(rigidRotRoutine);
        rigidRotRoutine = StartCoroutine(GoRigidRot(rigid, rigid.rotation, Quaternion.Euler(groundAngle), animCtrl.GetFloat("Run_GroundAngleX"), groundAngle.x, 0.1f));

        //run dir by angle
        dirForward = Quaternion.Euler(groundAngle) * Vector3.forward;

        //for smooth transitions
        animCtrl.SetFloat("Landing_GrdAngleX", groundAngle.x);
        // Multiplying by 10 keeps one decimal, so 12.34° becomes 123.
        animCtrl.SetInteger("Landing_GrdAngleXint", Mathf.RoundToInt(groundAngle.x * 10)); //valor entero para comparaciones
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// SetAnimState keeps the handle, so a newer call cancels an older pending write.
    /// </summary>
    System.Collections.IEnumerator SetAnimStateDelay(int newValue, float time)
    {
        if (time <= 0)
        {
            animCtrl.SetInteger("AnimState", newValue);
            yield break;
        }

        yield return new WaitForSeconds(time);

        animCtrl.SetInteger("AnimState", newValue);
    }

    /// <summary>
    /// Eases currRunSpeed linearly: 0 to 5 over 1 s gives 2.5 at 0.5 s. The loop runs one frame
    /// past time and Lerp clamps, so the last write is exactly to.
    /// </summary>
    System.Collections.IEnumerator FadeInRun(float from, float to, float time)
    {
        float elapsedTime = 0;

        if (time <= 0)
        {
            currRunSpeed = to;
            yield break;
        }

        while (elapsedTime <= time + Time.deltaTime)
        {
            currRunSpeed = (Mathf.Lerp(from, to, elapsedTime / time));
            elapsedTime += Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Duration is distance / speed, so 3 units at 6 gives 0.5 s. Position is written directly each
    /// frame, and both callers make the body kinematic first.
    /// </summary>
    System.Collections.IEnumerator GoPosition(Rigidbody rigid, Vector3 from, Vector3 to, float speed)
    {
        float time = Vector3.Distance(from, to) / speed;
        float elapsedTime = 0;

        if (time <= 0)
        {
            rigid.position = to;
            yield break;
        }

        while (elapsedTime <= time + Time.deltaTime)
        {
            rigid.position = Vector3.Lerp(from, to, elapsedTime / time);
            elapsedTime += Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Eases body rotation and the Run_GroundAngleX parameter together on one timer; a time of 0 or
    /// less snaps both.
    /// </summary>
    System.Collections.IEnumerator GoRigidRot(Rigidbody rigid, Quaternion fromRot, Quaternion toRot, float fromGAngle,float toGAngle, float time)
    {
        if (time <= 0)
        {
            rigid.rotation = toRot;
            animCtrl.SetFloat("Run_GroundAngleX", toGAngle);
            yield break;
        }

        float elapsedTime = 0;

        while (elapsedTime <= time + Time.deltaTime)
        {
            rigid.rotation = Quaternion.Lerp(fromRot, toRot, elapsedTime / time);
            animCtrl.SetFloat("Run_GroundAngleX", Mathf.Lerp(fromGAngle, toGAngle, elapsedTime / time));
            elapsedTime += Time.deltaTime;

            yield return null;
        }
    }

    System.Collections.IEnumerator ForceLanding(Rigidbody rigid, Vector3 from, Vector3 to, float extraSpeed)
    {
        // Pushes down until the body is within 0.05 of the hit point or lands by contact, or until
        // its handle is stopped by a new swipe or a ground contact.
        while (rigid.position.y > to.y + 0.05f && !inGround)
        {
            // Acceleration mode ignores mass; the direction follows gravity, and extraSpeed sets
            // the strength per second.
            rigid.AddForce(Physics.gravity.normalized * extraSpeed * Time.deltaTime, ForceMode.Acceleration);
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Shared by collision stay and the mid-jump raycast. OnGround fires only on the
    /// airborne-to-ground transition, and after a jump the new slope is measured and applied at
    /// once.
    /// </summary>
    private void Landing()
    {
        if (!inGround && OnGround != null) { OnGround(); }

        if (isJumping)
        {
            CalculateGroundAngle();
            ApplyRigidbodyAngle();
        }

        inGround = true;
        stateColor = new Color(0.8f, 0, 1, 1);

        isJumping = isFalling = isClimbing = false;
        CalculateGroundAngle();

        //for smooth transitions
        animCtrl.SetFloat("Landing_GrdAngleX", groundAngle.x);
        animCtrl.SetInteger("Landing_GrdAngleXint", Mathf.RoundToInt(groundAngle.x * 10)); //valor entero para comparaciones

        // AnimState 0 is written unless sliding, braking or defeated, so those states keep their
        // own value through a landing.
        if (!isSlidingDown && !isBraking && !isDefeated)
        {
            animCtrl.SetInteger("AnimState", 0);
        }
    }

    #region Movement methods
    /// <summary>
    /// Locks swipe input; within this class only ResetPlayer sets isInputAvailable back to true.
    /// </summary>
    private void Brake()
    {
        isInputAvailable = false;
        animCtrl.SetInteger("AnimState", 40);
        isBraking = true;
    }

    /// <summary>
    /// Goes kinematic, then moves to the entered trigger's iniPosForAnim at 6 units/s, so that
    /// collider needs a CharMove_Trigger.
    /// </summary>
    private void Crash()
    {
        SetPhysicCharacter(false);
        animCtrl.SetInteger("AnimState", 41);

        StartCoroutine(GoPosition(rigid, transform.position, lastTriggerEnter.GetComponent<CharMove_Trigger>().iniPosForAnim.position, 6));
        isBraking = false;
        if (OnHitStand != null) { OnHitStand(); }
    }

    private void CrashSlide()
    {
        // In the air the body stays dynamic and keeps falling while the AnimState changes.
        if (!isJumping)
        {
            SetPhysicCharacter(false);
        }
        animCtrl.SetInteger("AnimState", 43);
        isBraking = false;
        if (OnHitHead != null) { OnHitHead(); }
    }

    private void CrashJump()
    {
        SetPhysicCharacter(false);
        animCtrl.SetInteger("AnimState", 42);
        isBraking = false;
    }

    private void FailLockDisable()
    {
        isFailJump = false;
        isFailSlide = false;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Función que activa o desactiva todo el movimiento del Player
    /// </summary>
    public void SetPhysicCharacter(bool enabled)
    {
        //clear variables and disable trigger detection
        jump = false;
        // Ground is cleared in both directions, so the next landing raises OnGround again.
        inGround = false;

        if (enabled)
        {
            // Enabling hands motion back to physics: root motion off, ground checks on at once,
            // body dynamic.
            animCtrl.applyRootMotion = false;
            ActiveGroundDetect();
            rigid.isKinematic = false;
        }
        else
        {
            // Velocity is zeroed before going kinematic, and pending slide-end and ground-enable
            // timers are cancelled so neither fires during a crash or climb.
            rigid.velocity = Vector3.zero;
            CancelInvoke("EndSlide");
            CancelInvoke("ActiveGroundDetect");
            rigid.isKinematic = true;
        }

        isPhysic = enabled;
    }

    /// <summary>
    /// Establece el estado de la animación del personaje. [Puede ser por delay]
    /// [AnimEditor] Para crear nuevos estados ir a Reference Character/MainChar/AnimationsMixamo.xml.
    /// </summary>
    /// <param name="newValue"> New state=> Bad Fall = -12;</param>
    /// <param name="delay"></param>
    public void SetAnimState(int newValue, float delay = 0)
    {
        // Any pending delayed write is cancelled first, so the newest call wins even with no
        // delay.
        if (animStateDelayRoutine != null) StopCoroutine(animStateDelayRoutine);

        if (delay <= 0)
        {
            animCtrl.SetInteger("AnimState", newValue);
        }
        else
        {
            animStateDelayRoutine = StartCoroutine(SetAnimStateDelay(newValue, delay));
        }
    }

    /// <summary>
    /// Se detiene ante la llamada de un evento Trigger
    /// </summary>
    //Frenada provisional con retorno a la velocidad en un tiempo
    public void RequestTemporaryStop(float iniSpeed, float accelerationTime)
    {
        // Only stores the values; StartTemporaryStop applies them later.
        requestTempStop = true;
        tempRunSpeed = iniSpeed;
        accelTime = accelerationTime;
    }

    public void StartTemporaryStop()
    {
        if (requestTempStop)
        {
            requestTempStop = false;

            if (fadeInRunRoutine != null) StopCoroutine(fadeInRunRoutine);
            // Speed drops to tempRunSpeed and eases back to runSpeed; 0 to 5 over 2 s gives 2.5
            // after 1 s.
            fadeInRunRoutine = StartCoroutine(FadeInRun(tempRunSpeed, runSpeed, accelTime));
        }
    }

    /// <summary>
    /// El personaje cambia su velocidad con un determinado tiempo de transici[on
    /// </summary>
    /// <param name="newSpeed">Nueva velocidad</param>
    /// <param name="fadeTime">Transición Current Speed -> New Speed </param>
    public void StartRunSpeedChange(float newSpeed, float fadeTime)
    {
        // A pending temporary stop is dropped so it cannot later override this change.
        requestTempStop = false;

        if (fadeInRunRoutine != null) StopCoroutine(fadeInRunRoutine);
        // Eases from the current speed, so calling again mid-fade continues from the present
        // value.
        fadeInRunRoutine = StartCoroutine(FadeInRun(currRunSpeed, newSpeed, fadeTime));
    }

    //Subir al canto de una plataforma
    public void VerticalClimb(Transform iniPosition)
    {
        // Foot-trigger handler that goes kinematic and marks climbing; it does not overwrite
        // AnimState 22, which EdgeUp sets.
        SetPhysicCharacter(false);
        isClimbing = true;

        if (animCtrl.GetInteger("AnimState") != 22)
        {
            animCtrl.SetInteger("AnimState", 21);
        }
    }

    public void EdgeUp(Transform iniPosition)
    {
        // A null target returns before any state changes.
        if (iniPosition == null) return; 
        SetPhysicCharacter(false);
        isClimbing = true;
        handTrigger.SleepTrigger();

        // Moves to the given transform at 10 units/s on the body, which is now kinematic.
        StartCoroutine(GoPosition(rigid, transform.position, iniPosition.position, 10));
        animCtrl.SetInteger("AnimState", 22);
        if (OnEdgeUp != null) { OnEdgeUp(); }
    }

    //Acaba el deslizamiento
    public void EndSlide()
    {
        // Called by the slide timer and by a jump; while falling or defeated it leaves AnimState
        // alone.
        isSlidingDown = false;
        if (!isFalling && !isDefeated)
        {
            animCtrl.SetInteger("AnimState", 0);
        }

        if (destroyer) { destroyer.enabled = false; }
        if (OnSlide != null) { OnSlide(false); }
    }
    #endregion

    #region Triggers
    //Caida al abismo
    public void AbyssFall()
    {
        //Set deathFall animation
        animCtrl.SetInteger("AnimState", 2);

        //clear triggers and disable input
        handTrigger.SleepTrigger();
        // Input is locked but isPhysic is kept on, so Update keeps moving the body and adding
        // extra gravity during the fall.
        footTrigger.SleepTrigger();
        isInputAvailable = false;
        isPhysic = true;
    }

    public void FootStepEvent()
    {
        // Relays to OnFootStep only when something is subscribed.
        if (OnFootStep != null)
        {
            OnFootStep();
        }
    }
    #endregion

    /// <summary>
    /// El personaje pierde con la referencia de la vista frontal
    /// </summary>
    public void LoseFordward()
    {
        // Only records the request; StartLose in the next Update applies it.
        requestLose = true;
        loseForward = true;
    }

    /// <summary>
    /// El personaje pierde con la referencia de la cámara
    /// </summary>
    public void LoseBackward()
    {
        requestLose = true;
        loseForward = false;
    }

    /// <summary>
    /// Comienza la animación de derrota en función del triger de colisión inicial y la posición de la cámara
    /// </summary>
    public void StartLose(bool canLoseFordward, bool canLoseBackward)
    {
        // A request is applied only if its direction is allowed and otherwise stays pending;
        // Update passes true for both, so it applies within one frame.
        if (requestLose)
        {
            if (loseForward && canLoseFordward)
            {
                requestLose = false;
                isDefeated = true;

                animCtrl.SetInteger("AnimState", -10);
                // A forward defeat also eases speed to 0 over 0.4 s, while a backward defeat keeps
                // the current speed.
                StartRunSpeedChange(0, 0.4f);
            }
            else if (!loseForward && canLoseBackward)
            {
                requestLose = false;
                isDefeated = true;

                animCtrl.SetInteger("AnimState", -11);
            }

            GM.AbysDead = false;
        }
    }

    public delegate void MoveEvent();
    public delegate void CrashEvent(Vector3 localHit);

    //Quickly reference to know if specific trigger is active
    public bool IsTriggerActive(TriggerTag _triggerTag)
    {
        // Tests bit (value − 1): value 1 tests bit 0, which mtLowJump sets.
        return ((triggerMask & (1 << ((int)_triggerTag - 1))) != 0);
    }

    public void OnPlayer()
    {
    }

    public void OffPlayer()
    {
        // Deactivating the object also stops its Update and its running coroutines.
        this.gameObject.SetActive(false);
    }

    public void ResetPlayer(Vector3 position)
    {
        // The object must be active again before coroutines can be stopped or the animator driven.
        this.gameObject.SetActive(true);

        // Ends every ease and forced landing; their handles still hold the stopped routines.
        StopAllCoroutines();
        // The body becomes kinematic before it is moved, and it stays kinematic here; within this
        // class only SetPhysicCharacter(true) makes it dynamic again.
        SetPhysicCharacter(false);

        // Written directly on the kinematic body, so physics does not carry old momentum.
        rigid.position = position;
        rigid.rotation = Quaternion.identity;

        currRunSpeed = runSpeed;
        handTrigger.SleepTrigger();
        footTrigger.SleepTrigger();

        isPhysic = true;

        #region Reset vars
        inGround =
        isJumping =
        isSlidingDown =
        isSlidingRamp =
        isBraking =
        isFalling =
        isClimbing =
        isDefeated = false;

        lastTriggerEnter = null;

        triggerMask = 0;
        mtLowJump =
        mtLowJump_Fail =
        mtMediumJump =
        mtMediumJump_Fail =
        mtHighJump =
        mtHighJump_Fail =
        mtEdgeUp =
        mtEdgeFall = false;

        mtAbyss =
        mtSlideRamp =
        mtCanopyBar =
        mtCrash =
        mtCrashSlide =
        mtCrashObstacle =
        mtClimb = false;

        inputsEnabled = true;
        isInputAvailable = true;

        jump =
        slideDown =
        requestTempStop =
        requestLose =
        loseForward = false;

        // With both angles zeroed and oldInGround false, the first grounded frame re-applies the
        // tilt.
        groundAngle =
        oldGroundAngle = Vector3.zero;

        groundDetect = true;

        oldInGround = false;
        #endregion

        animCtrl.SetFloat("Run_GroundAngleX", 0);
        animCtrl.SetFloat("Landing_GrdAngleX", 0);
        animCtrl.SetInteger("AnimState", 0);

        // Jumps the animator straight to the Run state rather than waiting for AnimState 0 to
        // transition.
        animCtrl.Play("Run");

        if (destroyer) { destroyer.enabled = false; }

        if (OnResetCharacter != null)
        {
            OnResetCharacter();
        }

        GM.AbysDead = true;
    }

    public static bool CheckCustomMask(int maskPosition, int maskValue)
    {
        // Position 3 with mask 0b1010 tests 8 and returns true.
        return ((maskValue & (1 << maskPosition)) != 0);
    }

    //Simple Linea de rotación simbolizando el la velocidad actual con max y min
    static void DGizmosSlide(Vector3 pos, Quaternion rotation, float length, float currValue, float min, float max)
    {
        // The bar lies along the rotated right axis, and its end ticks along the rotated up axis.
        Vector3 up = rotation * Vector3.up;
        Vector3 right = rotation * Vector3.right;

        float scale = 0.05f;
        float scale2 = 0.1f;

        Gizmos.DrawLine(pos + right * length / 2, pos - right * length / 2);
        Gizmos.DrawLine(pos + right * length / 2 + up * scale, pos + right * length / 2 - up * scale);
        Gizmos.DrawLine(pos - right * length / 2 + up * scale, pos - right * length / 2 - up * scale);

        // The marker sits currValue / (max − min) of the length from the left end, so 2.5 on 0 to
        // 5 with length 1.5 lands at 0.75, the middle.
        Vector3 refPoint = pos - right * length / 2 + right * ((currValue / (max - min)) * length);
        Gizmos.DrawLine(refPoint + up * scale2, refPoint - up * scale2);
        Gizmos.DrawSphere(refPoint, 0.02f);
    }
}
