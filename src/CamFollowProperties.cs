/*
 * Holds a follow target plus follow and shake settings that CameraFollow.SetProperties copies.
 */
using UnityEngine;

public class CamFollowProperties : MonoBehaviour
{
    public Transform target;
    public AnimationCurve shakeCurve;
    public float followSpeed = 0.5f;
    public float shakeDuration = 0.2f;
    public float shakeAmplitude = 0.4f;
}
