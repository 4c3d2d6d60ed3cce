/*
 * Trails a target at the offset it had in Start, easing toward it every LateUpdate, and can
 * overlay a vertical shake shaped by a curve. While following, LateUpdate advances followPosition
 * but writes the transform only when isShake is false. During a shake the Shake coroutine writes
 * followPosition plus the curve offset instead, so the two share followPosition and isShake. The
 * camera unparents itself and is destroyed when GM raises ChangePlayer.
 */
using UnityEngine;
using System.Collections;

public class AlienCameraFollow : MonoBehaviour {

	public Transform target;
	public float followSpeed = 0.5f;
	public bool useMoveCurve;
    Vector3 realativePos;
    public AnimationCurve moveCurve;
    public float moveCurveAmplitude = 0.4f;
    public float moveCurveLoopPeriod = 0.5f;

    [SerializeField]
	float shakeDuration = 0.2f;
	[SerializeField]
    float shakeAmplitude = 0.4f;
	[SerializeField]
	AnimationCurve shakeCurve;
    
	Vector3 followPosition;
    bool follow = true;
	[HideInInspector] public bool isShake;
	Coroutine shakeRoutine;

	// Use this for initialization
	void Start ()
    {
		realativePos = transform.position - target.transform.position;
        followPosition = transform.position;
		
        transform.parent = null;
		
		GM.ChangePlayer += OnPlayerChanged;
	}


	void OnPlayerChanged()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		GM.ChangePlayer -= OnPlayerChanged;
	}

	void LateUpdate ()
	{
        if (Input.GetKeyDown(KeyCode.B))
        {
            isShake = true;
            if (shakeRoutine != null) StopCoroutine(shakeRoutine);
            shakeRoutine = StartCoroutine(Shake(shakeDuration));
        }     
        if (follow)
        {
			// The lerp factor is deltaTime times followSpeed: at 60 fps with 0.5 it closes about
			// 0.8% of the gap per frame, which gives a lagging follow.
			followPosition = Vector3.Lerp(followPosition, target.transform.position + realativePos, Time.deltaTime * followSpeed);
			if(!isShake) transform.position = followPosition;
        }
    }

	public void Shake (AnimationCurve shakeCurve, float shakeDuration, float shakeAmplitude)
    {
        this.shakeDuration = shakeDuration;
        this.shakeAmplitude = shakeAmplitude;
        this.shakeCurve = shakeCurve;
        if (shakeRoutine != null) StopCoroutine(shakeRoutine);
        shakeRoutine = StartCoroutine(Shake(this.shakeDuration));
    }

    public IEnumerator Shake (float duration)
    {
        // t advances by a fixed-step fraction once per rendered frame: with 0.02 and 0.2 s it
        // rises 0.1 per frame, so the shake lasts about a dozen frames whatever the frame rate.
        float step = Time.fixedDeltaTime / duration;
        float t = 0;
        while (t <= 1 + step)
        {
            if (follow)
            {                
                transform.position =  followPosition + Vector3.up * shakeAmplitude * shakeCurve.Evaluate(t);
				if(t >= 1f) isShake = false;
            }
			
            yield return null;
            t += step;
        }
        // Cleared here too, for a shake that ended while follow was off.
        isShake = false;
    }
    public void SetFollowActive(bool enabled)
    {
        follow = enabled;
    }
	
}
