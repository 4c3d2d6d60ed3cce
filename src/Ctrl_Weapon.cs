/*
 * Moves a weapon between a holster and a hand bone and fires pooled bullets from its muzzle.
 * Unsheathing starts two repeating invokes: Fire every 0.2 s, and a 0.05 s check that sheathes the
 * weapon once the animator's base layer is no longer in a slide-down state. Bullets come from a
 * fixed pool reused in ring order. The S key also calls Fire, which does nothing unless isFire is
 * set.
 */
using UnityEngine;

public class Ctrl_Weapon : MonoBehaviour {

	public Transform weapon;
	public Transform holsterObj;
	public Transform handPropBone;
	public float bulletsSpeed = 20;
	public bool isWeaponOut;
	public bool isFire;

	Animator animCtrl;

	[SerializeField]
	Transform weaponCannon;
	[SerializeField]
	ParticleSystem fireEffect;
	[SerializeField]
	GameObject bulletPrefab;
	Rigidbody[] bullets;
	/// <summary>
	/// With 20 bullets, the 21st shot reuses the first bullet and pulls it back to the muzzle even
	/// if it is still flying.
	/// </summary>
	int poolCount = 20, poolIndex;
	[SerializeField]
	bool showFireTrajectory;

	public UnityEngine.Audio.AudioMixerGroup weaponAudioGroup;
	public AudioClip audioFire;
	public AudioClip audioSheathe;

	// Use this for initialization
	void Start () {
		animCtrl = GetComponent<Animator>();

		CreateBullets ();
	}
	
	// Update is called once per frame
	void Update () {
		if (isWeaponOut)
		{
		}
		
		if (Input.GetKeyDown (KeyCode.S))
			Fire ();
	}

	void OnDrawGizmos()
	{
		if(weaponCannon && showFireTrajectory)
			Gizmos.DrawLine (weaponCannon.position, weaponCannon.position + weaponCannon.forward * 100);
	}

	public void SheatheWeapon ()
	{
		if (!isWeaponOut)
			return;

		StopFire ();
		
		// Reparenting and then zeroing the local position and rotation snaps the weapon exactly
		// onto the holster.
		weapon.SetParent (holsterObj, true);
		weapon.localPosition = Vector3.zero;
		weapon.localRotation = Quaternion.identity;

		isWeaponOut = false;
		PlaySound.PlayRandomPitch(weaponAudioGroup, audioSheathe, 1, 1.5f, 0.2f);
	}
	
	public void UnsheatheWeapon ()
	{
		if (isWeaponOut)
			return;

		weapon.SetParent (handPropBone, true);
		weapon.localPosition = Vector3.zero;
		weapon.localRotation = Quaternion.identity;
		
		isWeaponOut = true;

		// The check starts at once and cancels itself after the weapon is sheathed.
		InvokeRepeating ("CheckForSheatWapon", 0, 0.05f);

		// StopFire first cancels any earlier Fire invoke, so two repeating Fire loops never stack.
		StopFire ();
		isFire = true;
		InvokeRepeating ("Fire", 0.2f, 0.2f);

		PlaySound.PlayRandomPitch(weaponAudioGroup, audioSheathe, 1, 1.5f, 0.7f);
	}

	void CreateBullets ()
	{
		bullets = new Rigidbody[poolCount];
		GameObject go;
		for (int i = 0; i < bullets.Length; i++) {
			go = Instantiate (bulletPrefab);
			bullets[i] = go.GetComponent<Rigidbody> ();
			// Pooled bullets wait kinematic and inactive, and Fire turns physics back on when it
			// launches one.
			bullets[i].isKinematic = true;
			bullets[i].gameObject.SetActive (false);
		}
	}

	public void StopFire () {
		if (fireEffect)
		{
			fireEffect.Stop (true);
			fireEffect.Clear (true);
		}
		isFire = false;
		
		CancelInvoke ("Fire");
	}
	
	public void Fire () {
		if (!isFire)
			return;

		if (fireEffect)
		{
			fireEffect.gameObject.SetActive (true);
			fireEffect.Clear ();
			fireEffect.Play ();
		}
		
		bullets [poolIndex].transform.rotation = weaponCannon.rotation;
		bullets [poolIndex].transform.position = weaponCannon.position;
		bullets [poolIndex].gameObject.SetActive (true);
		bullets [poolIndex].isKinematic = false;
		// The bullet moves along the muzzle's forward axis at bulletsSpeed, 20 units per second by
		// default.
		bullets [poolIndex].velocity = weaponCannon.forward * bulletsSpeed;
		
		poolIndex++;
		if (poolIndex >= bullets.Length)
			poolIndex = 0;

		PlaySound.PlayRandomPitch(weaponAudioGroup, audioFire, 1, 1.5f,1);
	}

	void CheckForSheatWapon () {
		if (!isWeaponOut)
		{
			CancelInvoke ("CheckForSheatWapon");
			return;
		}
		
		var currentState = animCtrl.GetCurrentAnimatorStateInfo (0);
		// Any state other than these three sheathes the weapon, so the weapon stays out only while
		// sliding down.
		if (!currentState.IsName("SlideDown") &&
		    !currentState.IsName("SlideDownIn") &&
		    !currentState.IsName("SlideDownOut"))
		{
			SheatheWeapon ();
		}
	}
}
