/*
 * Chases the player as a physics dog that runs at the player's speed minus a per-scene slowdown,
 * never lags more than maxDistance while running, follows the ground slope and is launched by
 * tagged jump triggers. Each Update on the ground recomputes the slope and sets velocity along it,
 * then checks the player's position in the dog's local space. Once that local z falls below
 * minDistance, KillBen plays the catch and after 0.4 s raises GM.PlayerLose or reloads the scene.
 * Collision callbacks keep isGrounded, and RespawnEnemy followed by RevivePlayer restores the
 * chase.
 */
using UnityEngine;
using System.Collections;

public class EnemyDog : MonoBehaviour 
{
	public enum EnemyState {onJump, running, catchBen, kill, crouching, slowDown}
		
	public LayerMask groundLayers = -1;
	public EnemyState DogState = EnemyState.running;

	[Range(0, 20),SerializeField]float maxDistance = 15f;
	[Range(-10, 10),SerializeField]float minDistance = 2f;
	[SerializeField]Vector3 lowJumpForce = new Vector3(0, 8 , 1.2f);
	[SerializeField]Vector3 mediumJumpForce = new Vector3(0, 12 , 6);
	[SerializeField]Vector3 highJumpForce = new Vector3(0, 15 , 5);

	Vector3 dirForward = Vector3.forward;
	public CharMove_CharacterCtrl ben;
	/// <summary>
	/// Static handle set in Awake; if several dogs awake, the last one wins.
	/// </summary>
	static public EnemyDog iADog;
	Vector3 backPos;
	Vector3 smoothVector;

	public Collider killCollider;
	Vector3 loseDogPos;
	public float fixedSpeed;
	private float currRunSpeed;
	public float dist;
	public float gravityScale = 1.8f;
	[SerializeField] float loseDistance = 3f;
	
	public Vector3 groundAngle;
	Vector3 oldGroundAngle;
	Rigidbody playerRigidbody;
	Coroutine rigidRotRoutine;
	
	public Rigidbody rigid;
	SphereCollider coll;
	[SerializeField]bool isGrounded;
	bool oldIsGrounded;
	public Animator dogAnim;
	public bool passes;
	public GameObject loseScreen;
	public Vector3 relativePos;
	public float SlowRun = 1.35f;

	int stopJump;

	void Awake()
	{
		iADog = this;
		rigid = GetComponent<Rigidbody>();
		dogAnim = GetComponent<Animator>();
		coll = GetComponent<SphereCollider>();
	}

	void Start () 
	{
		AssingVelocity ();
		
		DogState = EnemyState.running;
		ben = GM.instance.playerController;
		passes = false;
		StartPosition();
	}
	void AssingVelocity()
	{
		// Higher scene indices get a smaller slowdown, so the dog runs closer to the player's
		// speed; in scene 4 it runs at runSpeed − 1.5. Unlisted scenes keep the serialized
		// SlowRun.
		switch (Application.loadedLevel) {
		case 4:
			SlowRun = 1.5f;
			break;
		case 5:
			SlowRun = 1.45f;
			break;
		case 6:
			SlowRun = 1.4f;
			break;
		case 7:
			SlowRun = 1.35f;
			break;
		case 8:
			SlowRun = 1.3f;
			break;
		case 9:
			SlowRun = 1.2f;
			break;
		case 10:
			SlowRun = 1.1f;
			break;
		case 11:
			SlowRun = 1f; 
			break;
		case 12:
			SlowRun = 1f;
			break;
		
		}
		
	}

	void CalculateGroundAngle()
	{
		RaycastHit hit;
		// The ray starts just above the collider centre and reaches 2.52 units down; on a miss
		// groundAngle keeps its value.
		if(Physics.Raycast(transform.TransformPoint(coll.center) + transform.up * 0.02f, -Vector3.up, out hit, 1f + 1.52f, groundLayers.value))
		{
			Vector3 projForward = Vector3.Scale(transform.forward, new Vector3(1, 0, 1)).normalized;
			Vector3 projRight = Vector3.Scale(transform.right, new Vector3(1, 0, 1)).normalized;
			// The pitch is 90 minus the angle between the normal and flat forward. Flat ground
			// gives 90 − 90 = 0, and a normal leaning 10° toward forward gives 10, a positive x
			// that Euler turns nose-down.
			Vector3 newAngle = new Vector3(90 - Vector3.Angle(hit.normal, projForward), 0, 0);
			if(Mathf.Abs(newAngle.x - groundAngle.x) < 70)  
				groundAngle = newAngle;
		}
	}

	void ApplyRigidbodyAngle()
	{		
		// The earlier rotation is stopped by its handle, so only the latest target is lerped to.
		if(rigidRotRoutine != null) StopCoroutine(rigidRotRoutine);
		rigidRotRoutine = StartCoroutine(GoRigidRot(rigid, rigid.rotation, Quaternion.Euler(groundAngle), dogAnim.GetFloat("Run_GroundAngleX"), groundAngle.x, 0.1f));
		
		// Update multiplies dirForward by fixedSpeed, so the run follows the slope at once while
		// the body turns over 0.1 s.
		dirForward = (Quaternion.Euler(groundAngle) * Vector3.forward);

		// The animator gets the angle in tenths as an int: 12.34° becomes 123.
		dogAnim.SetInteger("Landing_GrdAngleXint", Mathf.RoundToInt(groundAngle.x * 10f));
	}


	IEnumerator GoRigidRot(Rigidbody rigid, Quaternion fromRot, Quaternion toRot, float fromGAngle, float toGAngle, float time)
	{
		if (time <= 0)
		{
			rigid.rotation = toRot;
			dogAnim.SetFloat("Run_GroundAngleX", toGAngle);
			yield break;
		}
		
		float elapsedTime = 0f;
		// The loop runs one frame past time, so the last step lerps at t ≥ 1 and settles exactly
		// on the target.
		while (elapsedTime <= time + Time.deltaTime)
		{
			rigid.rotation = Quaternion.Lerp(fromRot, toRot, elapsedTime / time);
			dogAnim.SetFloat("Run_GroundAngleX", Mathf.Lerp(fromGAngle, toGAngle, elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
	}
	
	public void StartPosition()
	{
		playerRigidbody = GM.instance.playerController.gameObject.GetComponent<Rigidbody>();
		
		Vector3 start = playerRigidbody.position;
		start.z = playerRigidbody.position.z - maxDistance;
		rigid.position = start;
		fixedSpeed = ben.runSpeed - SlowRun;
	}

	void Update () 
	{
		Vector3 playerPos = playerRigidbody.position;
		Vector3 enemyPos = rigid.position;

		// Ground pitch is only updated while running or slowing down on the ground; in the air the
		// dog keeps its last heading.
		if ((DogState == EnemyState.running || DogState == EnemyState.slowDown) && isGrounded) 
		{
			CalculateGroundAngle();
			if(oldGroundAngle != groundAngle || isGrounded != oldIsGrounded)
			{
				ApplyRigidbodyAngle();
				oldGroundAngle = groundAngle;
			}

			rigid.velocity = dirForward * fixedSpeed;
		}

		
		oldIsGrounded = isGrounded;			

		dist = playerPos.z - rigid.position.z;
		
		relativePos =  transform.InverseTransformPoint(playerRigidbody.position);
		
		// passes and deadPlayer latch so the kill starts only once; RevivePlayer clears them.
		if ((relativePos.z < minDistance) && !passes && DogState!= EnemyState.catchBen && !deadPlayer && (DogState!=EnemyState.kill)) {
			ben.LoseFordward();		
			
			StartCoroutine("KillBen");
			// The lunge speed depends on the dog GM holds: 9 for the one named Dog_Zed, 12.5 for
			// any other.
			if(GM.instance.dogEnemy.gameObject.name == "Dog_Zed")
				rigid.velocity = Vector3.forward * 9f; 
			else
				rigid.velocity = Vector3.forward * 12.5f; 
			passes = true;
			deadPlayer = true;

		}

		// A player 6 or more units above the dog's frame triggers a respawn. RespawnEnemy
		// subtracts maxDistance again, so with 15 the dog reappears 30 behind.
		if (relativePos.y >= 6f) {
			rigid.velocity = Vector3.zero;
			RespawnEnemy(playerRigidbody.position - new Vector3(0, 0, maxDistance));
			enemyPos = rigid.position;
		}

		// While running, the dog is snapped to exactly maxDistance behind instead of dropping
		// further back.
		if((dist >= maxDistance) && (DogState == EnemyState.running))
		{			
			enemyPos.z = playerPos.z - maxDistance;
			rigid.position = enemyPos;
		}
		
		rigid.AddForce(Physics.gravity * gravityScale * Time.deltaTime, ForceMode.VelocityChange);

		if (DogState == EnemyState.catchBen) {
			killCollider.enabled = false;
			dogAnim.SetInteger("AnimState",30);
			// The catch-up speed is the player's speed plus 0.5 times the share of the starting
			// gap beyond 1.5 that still remains. With catchDistance 5.5 and a 3.5 gap: (3.5 −
			// 1.5)/(5.5 − 1.5) = 0.5, so player + 0.25. StarCatchBrake must set catchDistance
			// first.
			if(isGrounded)
				if(Mathf.Abs(rigid.position.z - playerRigidbody.position.z) > 1.5f)
					rigid.velocity = Vector3.forward * (playerRigidbody.velocity.z + Mathf.Abs(.5f * ((Mathf.Abs(rigid.position.z - playerRigidbody.position.z)-1.5f)/(catchDistance-1.5f))));

		}
	}

	public void SlowDown(float StopTime)
	{
		DogState = EnemyState.slowDown;		
		// Tweens the speed to zero over StopTime seconds; Update drives the velocity with it.
		LeanTween.value(gameObject, (val) => fixedSpeed = val , fixedSpeed, 0f, StopTime);
	}

	public void RespawnEnemy(Vector3 newPos)
	{
		// maxDistance is subtracted here as well, on top of any offset the caller already applied.
		newPos.z = newPos.z - maxDistance;
		rigid.rotation = Quaternion.identity;
		transform.position = newPos;
		StopAllCoroutines();
		
		fixedSpeed = ben.runSpeed - SlowRun;
		DogState = EnemyState.running;
		dogAnim.SetInteger("AnimState",0);
		if(GM.instance.dogEnemy.gameObject.name == "Dog_Zed")
			dogAnim.Play("Zed_Run");
		else
			dogAnim.Play("Run");
		
		Invoke("RevivePlayer", 0.5f);
	}

	public bool deadPlayer;
	void RevivePlayer()
	{

		fixedSpeed = ben.runSpeed - SlowRun;
		GM.instance.dogEnemy.gameObject.SetActive(true);

		killCollider.enabled = true;
		passes = false;
		deadPlayer = false;
	}

	IEnumerator KillBen()
	{
		if(DogState == EnemyState.kill)
			yield break;

		GM.instance.slowMotion.PlayFade(5f);
		dogAnim.SetInteger("AnimState", 23);
		killCollider.enabled = false;
		DogState = EnemyState.kill;
		if(isGrounded)
			rigid.AddForce(new Vector3(0, 8 , -1.2f), ForceMode.VelocityChange);
		yield return new WaitForSeconds(0.4f);

        // With no PlayerLose subscriber, the current scene reloads instead.
        if (GM.PlayerLose != null)
        {
            GM.PlayerLose();
        }
        else
        {
            //pegar cena atual
            Loader.Load(Application.loadedLevelName,true);
        }

	}

	//INICIAN CATCH BEN
	[HideInInspector]
	float catchDistance;
	public void StarCatchBrake()
	{

		catchDistance = Mathf.Abs(rigid.position.z - playerRigidbody.position.z);

	}
	//START ANIMAÇÃO CAINDO
	void OnCollisionEnter(Collision _collision)
	{

		// Any collision resets the animation to 0 and resumes running, except during a catch; a
		// kill keeps its state.
		if(DogState != EnemyState.catchBen && dogAnim != null)
		{
			dogAnim.SetInteger("AnimState",0);
			if(DogState != EnemyState.kill)
				DogState = EnemyState.running;
		}
	}

	void OnCollisionStay(Collision _coll)
	{
		if(!isGrounded)
		{
			CalculateGroundAngle();
			ApplyRigidbodyAngle();
		}
		isGrounded = true;		
	}

	void OnCollisionExit(Collision _collision)
	{
		isGrounded = false;
	}

	void OnTriggerEnter(Collider _coll)
	{			
		
		if(_coll.tag == "mtLowJump" || _coll.tag == "mtMediumJump" || _coll.tag == "mtHighJump")
		{
			StartCoroutine(DogJump(_coll));
		}
	}

	IEnumerator DogJump(Collider _coll)
	{
		if(!passes)
		{
			
			DogState = EnemyState.onJump;
			dogAnim.SetInteger("AnimState",21);
			groundAngle = Vector3.zero;
			if(rigidRotRoutine != null) StopCoroutine(rigidRotRoutine);
			rigidRotRoutine = StartCoroutine(GoRigidRot(rigid, rigid.rotation, Quaternion.Euler(groundAngle), dogAnim.GetFloat("Run_GroundAngleX"), groundAngle.x, 0.1f));
			switch (_coll.tag)
			{
			case "mtLowJump": 				
				rigid.AddForce(lowJumpForce, ForceMode.VelocityChange);
				
				break;
				
			case "mtMediumJump": 

				// Medium and high jumps stop the dog, crouch for 0.3 s, then launch; the low jump
				// adds its force to the current velocity at once.
				rigid.velocity = Vector3.zero;
				dogAnim.SetInteger("AnimState",20);
				yield return new WaitForSeconds(.3f);
				rigid.AddForce(mediumJumpForce, ForceMode.VelocityChange);
				dogAnim.SetInteger("AnimState",21);
				
				break;
				
			case "mtHighJump":
				
				rigid.velocity = Vector3.zero;
				dogAnim.SetInteger("AnimState",20);
				yield return new WaitForSeconds(.3f);
				rigid.AddForce(highJumpForce, ForceMode.VelocityChange);
				dogAnim.SetInteger("AnimState",21);
				break;	
			}			
		}
	}
}
