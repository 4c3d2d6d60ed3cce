/*
 * Moves the camera toward its target at a fixed offset each LateUpdate, smoothed by a lerp, and
 * can add a vertical shake shaped by a curve. While isShake is set, the shake coroutine writes the
 * position itself. LateUpdate keeps advancing followPosition without writing it, so the shake
 * stays centred on the moving follow point.
 */
using UnityEngine;
using System.Collections;

public class CameraFollow : MonoBehaviour
{

   
    public Transform target;
    public float followSpeed = 0.5f;

    private Vector3 realativePos;

    [SerializeField]
    private AnimationCurve shakeCurve;
    [SerializeField]
    private float shakeDuration = 0.2f;
    [SerializeField]
    private float shakeAmplitude = 0.4f;


    private Vector3 followPosition;

    private bool isShake;
    private Coroutine shakeRoutine;

    private bool follow=true;

    void Start()
    {
        realativePos = transform.position - target.position;
        followPosition = transform.position;
        // The offset comes from the starting layout, so target must be assigned before Start;
        // detaching stops a parent's movement from adding to the follow.
        transform.parent = null;
    }

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            isShake = true;
            if (shakeRoutine != null) StopCoroutine(shakeRoutine);
            shakeRoutine = StartCoroutine(Shake(shakeDuration));
        }

        if (target == null)
            return;


        if(follow)
        {
            // The lerp factor is Time.deltaTime * followSpeed, so at 0.5 with 0.02 s frames the
            // camera closes 1% of the remaining gap per frame.
            followPosition = Vector3.Lerp(followPosition, target.position + realativePos, Time.deltaTime * followSpeed);
            if (!isShake)
                transform.position = followPosition;
        }
        

    }

    public void Shake(AnimationCurve shakeCurve, float shakeDuration, float shakeAmplitude)
    {
        // Coroutines cannot be started on an inactive object, so the request is dropped.
        if (!gameObject.activeInHierarchy)
            return;

        // Zero or negative durations become 0.01 s, which keeps the division in the coroutine
        // defined.
        if (shakeDuration <= 0)
            shakeDuration = 0.01f;

        this.shakeDuration = shakeDuration;
        this.shakeAmplitude = shakeAmplitude;
        if (shakeCurve != null)
            this.shakeCurve = shakeCurve;
        
        isShake = true;
        // A new shake replaces one still running, so the older cannot end it early.
        if (shakeRoutine != null) StopCoroutine(shakeRoutine);
        shakeRoutine = StartCoroutine(Shake(this.shakeDuration));
    }
    public void Shake(float shakeDuration, float shakeAmplitude)
    {
        Shake(shakeCurve, shakeDuration, shakeAmplitude);
    }
    IEnumerator Shake(float duration)
    {
        float elapsedTime = 0.0f;
        float t = 0.0f;
        // Running one frame past the duration lets the last pass sample the curve at t of 1 or
        // more and end the shake there.
        while (elapsedTime <= duration + Time.deltaTime)
        {
            t = (elapsedTime / duration);
            transform.position=followPosition+ Vector3.up * shakeAmplitude * shakeCurve.Evaluate(t);
            if (t >= 1)
                isShake = false;

            elapsedTime += Time.deltaTime;

            yield return null;
        }
        isShake = false;
    }


    /// <summary>
    /// realativePos is not recomputed, so a new target is followed at the offset measured in Start.
    /// </summary>
    public void SetProperties(CamFollowProperties properties)
    {
        target = properties.target;
        followSpeed = properties.followSpeed;
        shakeCurve = properties.shakeCurve;
        shakeDuration = properties.shakeDuration;
        shakeAmplitude = properties.shakeAmplitude;
    }

    public void FollowActive()
    {
        follow = true;

    }

    public void SetFollowActive(bool enabled)
    {
        follow = enabled;
    }

    public void RestartPosition()
    {
        // Snaps both the smoothed point and the camera, skipping the lerp.
        followPosition = target.position + realativePos;
        transform.position = followPosition;
    }

    public void SetPosition(Vector3 targetPos)
    {
        followPosition = targetPos + realativePos;
        transform.position = followPosition;
    }
}
