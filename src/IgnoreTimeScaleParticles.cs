/*
 * Keeps a particle system moving while the game is paused by stepping it with unscaled time
 * whenever timeScale is nearly zero.
 */
using UnityEngine;

public class IgnoreTimeScaleParticles : MonoBehaviour
{
    private ParticleSystem Ps;

    private void OnEnable()
    {
        Ps = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (Time.timeScale < 0.01f)
        {
            Ps.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
