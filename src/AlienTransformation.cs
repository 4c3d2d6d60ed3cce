/*
 * Drives the transformed alien as a physics runner. Update turns a mouse or touch swipe into jump
 * or downward-slam flags. FixedUpdate consumes those flags, setting the rigidbody velocity to a
 * fixed forward run plus any jump or slam, then adds scaled gravity. OnCollisionStay and
 * OnCollisionExit keep the grounding flags that gate both the swipes and the run speed. Listeners
 * learn of jumps, landings, falls and down swipes through the Action fields, and ResetAlien
 * teleports the body and halts physics for half a second.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class AlienTransformation : MonoBehaviour
{
	public LayerMask groundLayer = -1;

	public static bool Transformed;
	public System.Action OnJump;
	public System.Action OnLandig;
	public System.Action OnFall;
	public System.Action OnSwipDown;
	public static System.Action OnAlienAttack;

    [HideInInspector] public Rigidbody myRigid;
    [HideInInspector] public Animator myAnim;

    Vector3 currentVelocity;
    Vector3 forwardMove = Vector3.forward;
    Vector3 startFingerPos;
    SphereCollider collid;
	void Awake ()
	{
		myRigid = GetComponent<Rigidbody>();
		myAnim = GetComponent<Animator>();
		collid = GetComponent<SphereCollider>();
		GM.PlayerLose += () => NullControls = true;
		GM.OnContinue += () => NullControls = false;
		
		Attacking = false;
		Transformed = true;
	}
	public static bool Attacking = false;

	[Range(0.05f, 1f)]
	public float jumpTranslateAmount = .5f;	//declína a cada pulo o quanto se manterá da velocidade anterior para que o alien não fique super habilidoso em pular, ele segue a velocidade anterior mas como uma porcentagem dela

	[Range(1, 5)]
	public float fallSlideForce = 3;
	public float beastRunSpeed = 5f;
	public float beastJumpForce = 3;
	public float gravityScale = 1f;

    /// <summary>
    /// A press must move this many pixels before it counts as a swipe; after that only the sign of
    /// the y change picks up or down.
    /// </summary>
    float minSwipeDistY = 15f;
	
	public bool NullControls;
    bool isJump;
    bool inFall;
    bool isAirSwipe = false;
	[HideInInspector] public bool IsAirForce ;
    bool fingerpress;
	bool deadAlien;
    [HideInInspector] public bool isPhysic = true;
	 bool inGround = true;
	
	[HideInInspector] public bool groundDetect = true;
	public float groundFactor = .4f;
	void Update ()
	{
        if (NullControls == true && !deadAlien)
			return;

		if(Input.GetMouseButtonDown(0)) 
        {
			startFingerPos = Input.mousePosition;
            fingerpress = true;
		}

		// fingerpress clears once the threshold is passed, so one press yields at most one swipe.
		if ((Input.GetMouseButton(0))&&(fingerpress)&&(Vector2.Distance(startFingerPos, Input.mousePosition) > minSwipeDistY))
        {            
            if (Input.mousePosition.y >= startFingerPos.y) 
			{
                if (inGround) isJump = true;

				if (GM.inTutorial)
					Tutorial.ActionCallback(Tutorial.Tip.Jump);
            }
			else
			{
                if (inFall)
                {
                    isAirSwipe = true;
                    IsAirForce = true;
                }

				if(OnSwipDown != null)
					OnSwipDown();

				if (GM.inTutorial)
					Tutorial.ActionCallback(isAirSwipe? Tutorial.Tip.DownAir : Tutorial.Tip.DownPad
    				);
    		}
				
			fingerpress = false;
		}
	}

    void FixedUpdate ()
	{
		if (deadAlien)
			return;
      
        currentVelocity = myRigid.velocity;
        
        if (isPhysic && !IsAirForce)
        {
            currentVelocity.z = forwardMove.z * beastRunSpeed;
        }

        if (isJump)
        {   //se apertou e esta no chão
            isJump = false; //marca e sai
            inGround = false;
            inFall = true;
			groundDetect = false;
			// Ground detection pauses for 0.2 s, so a contact still touching at takeoff cannot
			// mark the alien landed again at once.
			Invoke("ReactiveGroundDetect", 0.2f);
        	
        	currentVelocity.y = transform.up.y * beastJumpForce;    //adiciona força na vertical (jump)
        	currentVelocity.z = forwardMove.z * beastRunSpeed * jumpTranslateAmount; //forwardMove.z  mantem uma porcentagem da velocidade para que o alien não fique super habilidoso
			SetAnimation((int)AlienAnimState.Jump);

			if(OnJump != null)
				OnJump();
        }
        
        if (isAirSwipe)     //se esta no AR, aperta e da slide
        {   
            isAirSwipe = false;
            // The slam speed is jump force times fallSlideForce, pointing down: with 3 and 3 the
            // vertical velocity becomes −9.
            currentVelocity.y = -transform.up.y * (beastJumpForce * fallSlideForce);
        }

        myRigid.velocity = currentVelocity;
		myRigid.AddForce (Physics.gravity * gravityScale * Time.deltaTime, ForceMode.VelocityChange);
	}
	
	void OnCollisionStay (Collision _hit)
	{
		Vector3 dir = Vector3.zero;

		if(groundDetect)
		{		
			foreach(ContactPoint contact in _hit.contacts)
			{
				// This is the contact's height along transform.up, measured from the transform
				// origin. A contact counts as ground when that height is under groundFactor times
				// the radius: with radius 0.5 and factor 0.4, contacts within 0.2 pass.
				dir = Vector3.Dot((contact.point - transform.position), transform.up) * transform.up;
				if((dir.magnitude / collid.radius) < groundFactor)
		    	{
					// isPhysic is still false from the airborne state, so OnLandig fires only on
					// the landing transition.
					if(OnLandig != null && !isPhysic) 
						OnLandig();

			    	isPhysic = true;
		            inGround = true;
					IsAirForce = false;
					inFall = false;
					SetAnimation((int)AlienAnimState.Run);
					return;
		        }
			}
			isPhysic = false;
			
			if(OnFall != null && !inFall)
				OnFall();
			
			inFall = true;
		}
	}

	void OnCollisionExit(Collision _hit)
	{
        isPhysic = false;

		if(OnFall != null && !inFall)
			OnFall();

        inFall = true;
    }

	public void ResetAlien(Vector3 respawnPoint)
	{		
		deadAlien = true;
		
		// Vector3.zero stands for no respawn point given, so the level start point is used.
		if(respawnPoint == Vector3.zero)
			respawnPoint = GM.instance.StartLevelPoint.position;
			
		myRigid.position = respawnPoint;
		myRigid.velocity = Vector3.zero;
		
		Invoke("Reborn", 0.5f);
	}
	
	void Reborn()
	{
		deadAlien = false;
	}

    void ReactiveGroundDetect()
    {
        groundDetect = true;
    }

	public void SetAnimation(int id)
    {
        if(myAnim == null)
        return;
   
		myAnim.SetInteger("AnimState", id);
    }
}
