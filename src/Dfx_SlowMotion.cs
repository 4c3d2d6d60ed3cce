/*
 * Changes Time.timeScale for slow motion, either at once or as a fade along an animation curve,
 * and shrinks the physics step along with it when slowing down. Play and Stop only set flags that
 * the next Update applies. PlayFade and StopFade start a fade that CheckFade advances each Update
 * in real time, so fade speed does not depend on the scale being changed. PlayFade with a duration
 * also arms an auto-stop that begins the fade-out after that much real time. An optional audio
 * mixer moves to matching snapshots.
 */
using UnityEngine;

using UnityEngine.Audio;

public class Dfx_SlowMotion : MonoBehaviour
{
    //Variables
    bool playing;
    /// <summary>
    /// The scale the current slow motion aims at; Play can set any value, while the fades use
    /// focusTimeScale.
    /// </summary>
    float currFocusTimeScale;

    public AnimationCurve curveFadeIn;
    public AnimationCurve curveFadeOut;
    bool isAutoStop;
    float focusTime;

    bool flagFadeIn;
    bool flagFadeOut;
    float fadeDiference;
    float fadeInValue;
    float fadeOutValue;

    float normalFixedDelta;
    float normalMaxDelta;

    float currTime = 0f;
    /// <summary>
    /// Unscaled frame time shared statically; on the first frame prevTime is still 0, so it equals
    /// the time since startup.
    /// </summary>
    public static float realDeltaTime;
    float prevTime;

    bool inmediateChange;
    bool inmediatePlayOrStop;

    //Editor Variables
    public float focusTimeScale = 0.1f;
    public float normalTimeScale = 1f;
    public float fadeTime = 0.3f;

    float currTimeScale = 1f;
    
    [Header("Info (Read Only)")]
    public bool isFocusActive;
    public float currentTimeScale;
    public float currFocusDuration;

    [Header("AudioFx (Optional)")]
    public AudioMixer audioMixer;
    public AudioMixerSnapshot snapshotSlowTime;
    public AudioMixerSnapshot snapshotNormalTime;

    void Awake()
    {
        RestartTimeScale();
    }

    void Update()
    {
        realDeltaTime = Time.realtimeSinceStartup - prevTime;
        prevTime = Time.realtimeSinceStartup;

        if (inmediateChange)
        {
            inmediateChange = false;
            InmediateChange();
        }
        else
        {
            if (isAutoStop)
            {
                // Counted from the start of the fade-in, so the fade-in is part of the requested
                // duration.
                currFocusDuration += realDeltaTime;

                if (currFocusDuration >= focusTime)
                {
                    currFocusDuration = 0f;
                    isAutoStop = false;
                    StopFade();
                }
            }

            CheckFade();
        }

        currentTimeScale = Time.timeScale;
        isFocusActive = playing;
    }

    void CheckFade()
    {
        // A curve value of 0 yields normalTimeScale and 1 yields the focus scale: with normal 1
        // and focus 0.1 the difference is -0.9, so a value of 0.5 gives 0.5 * -0.9 + 1 = 0.55.
        fadeDiference = currFocusTimeScale - normalTimeScale;

        // Fade Controller
        if (flagFadeIn)
        {
            fadeInValue = curveFadeIn.Evaluate(currTime / fadeTime);
            currTime += realDeltaTime;
            currTimeScale = (fadeInValue * fadeDiference) + normalTimeScale;
            SetTimeScale(currTimeScale);

            if (currTime >= fadeTime)
            {
                // The fade ends on the focus value itself, not on the curve's last sample.
                SetTimeScale(currFocusTimeScale);
                flagFadeIn = false;
            }
        }
        else if (flagFadeOut)
        {
            fadeOutValue = curveFadeOut.Evaluate(currTime / fadeTime);
            currTime += realDeltaTime;
            currTimeScale = (fadeOutValue * fadeDiference) + normalTimeScale;
            SetTimeScale(currTimeScale);

            if (currTime >= fadeTime)
            {              
                // The physics steps are restored only in the slowing case, the one where
                // SetTimeScale scaled them.
                Time.timeScale = normalTimeScale;

                if (currFocusTimeScale - normalTimeScale < 0)
                {
                    Time.fixedDeltaTime = normalFixedDelta;
                    Time.maximumDeltaTime = normalMaxDelta;
                }

                flagFadeOut = false;
                playing = false;
            }
        }
    }

    void SetTimeScale(float newTimeScale)
    {
        float fadeDiferenceTemp = newTimeScale - normalTimeScale;

        // Set timeScale beetwen 90 and min value (you can change min value to 0.0001 or 0.00001 but calculations STOP WORK)
        Time.timeScale = Mathf.Clamp(newTimeScale, 0.0001f, 90.0f);

        // Set correct fixedDelta and maxDelta to maintain physics and animations work fine
        if (fadeDiferenceTemp < 0)
        {
            // With normalFixedDelta 0.02 and a scale of 0.55 the step becomes 0.011 s, so physics
            // still steps as often per real second as at normal speed; scales above normal leave
            // the steps alone.
            Time.fixedDeltaTime = normalFixedDelta * Mathf.Clamp(newTimeScale, 0.0001f, 90.0f);
            Time.maximumDeltaTime = normalMaxDelta * Mathf.Clamp(newTimeScale, 0.0001f, 90.0f);
        }
    }

    void InmediateChange()
    {
        // Any fade or auto-stop in progress is dropped, so an instant change overrides a running
        // fade.
        flagFadeIn = false;
        flagFadeOut = false;
        isAutoStop = false;

        if (inmediatePlayOrStop)
        {
            Time.timeScale = currFocusTimeScale;
            playing = true;

            if (currFocusTimeScale - normalTimeScale < 0)
            {
                Time.fixedDeltaTime = normalFixedDelta * currFocusTimeScale;
                Time.maximumDeltaTime = normalMaxDelta * currFocusTimeScale;
            }
        }
        else
        {
            Time.timeScale = normalTimeScale;
            playing = false;
            
            if (currFocusTimeScale - normalTimeScale < 0)
            {
                Time.fixedDeltaTime = normalFixedDelta;
                Time.maximumDeltaTime = normalMaxDelta;
            }
        }
    }

    // Methods
    public void RestartTimeScale()
    {
        // Resets the steps to fixed values instead of the ones PlayFade captured, and applies the
        // normal scale immediately rather than on the next Update.
        normalFixedDelta = 0.02f;
        normalMaxDelta = 0.3333333f;
        inmediatePlayOrStop = false;

        InmediateChange();

        if (audioMixer)
            audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshotNormalTime }, new float[] { 1f }, 0f);
    }

    public void Play()
    {
        Play(focusTimeScale);
    }

    public void Play(float newTimeScale)
    {
        currFocusTimeScale = newTimeScale;
        inmediatePlayOrStop = true;
        inmediateChange = true;

        if (audioMixer)
            audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshotSlowTime }, new float[] { 1f }, 0f);
    }

    public void PlayFade()
    {
        currFocusTimeScale = focusTimeScale;

        // A fade starts only from rest or during a fade-out; while fading in or holding, the call
        // only updates currFocusTimeScale.
        if (!playing || (playing && flagFadeOut))
        {
            // From rest the fade starts at zero; during a fade-out the elapsed time is mirrored,
            // so 0.1 s into a 0.3 s fade-out becomes 0.2 s into the fade-in, which continues
            // smoothly when the two curves mirror each other.
            if (!flagFadeOut)
            {
                currTime = 0f;
                // For low timeScale values is better remove physics with small values (else, bugs with animations, etc)
                // Captured only from rest: while a fade-out runs, the steps are still scaled.
                normalFixedDelta = Time.fixedDeltaTime;
                normalMaxDelta = Time.maximumDeltaTime;
            }
            else
                currTime = fadeTime - currTime;

            playing = true;
            flagFadeOut = false;
            flagFadeIn = true;
            
            if (audioMixer)
                audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshotSlowTime }, new float[] { 1f }, fadeTime);
        }
    }

    public void PlayFade(float duration)
    {
        currFocusTimeScale = focusTimeScale;

        if (!playing || (playing && flagFadeOut))
        {
            // The inner call passes the same test, so the fade has started before the auto-stop is
            // armed.
            PlayFade();
            focusTime = duration;
            currFocusDuration = 0f;
            isAutoStop = true;

            if (audioMixer)
                audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshotSlowTime }, new float[] { 1f }, fadeTime);
        }
    }

    public void Stop()
    {
        inmediatePlayOrStop = false;
        inmediateChange = true;

        if (audioMixer)
            audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshotNormalTime }, new float[] { 1f }, 0f);
    }

    public void StopFade()
    {
        // Only a running effect not already fading out can start a fade-out, reversing a fade-in
        // by the same mirroring as PlayFade.
        if (playing && !flagFadeOut)
        {
            if (!flagFadeIn)
                currTime = 0f;
            else
                currTime = fadeTime - currTime;
                        
            flagFadeIn = false;
            flagFadeOut = true;

            if (audioMixer)
                audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshotNormalTime }, new float[] { 1f }, fadeTime);
        }
    }

    void OnDrawGizmos()
    {
        fadeTime = Mathf.Clamp(fadeTime, 0.01f, 300f);

        // w is 0 at the normal scale and 1 at the focus scale, so the cube shades from black
        // toward white as the slow-down deepens.
        float w = (currTimeScale - normalTimeScale) / fadeDiference;
        // From black to white
        Gizmos.color = Color.Lerp(Color.black, Color.white, w);
        Gizmos.DrawCube(transform.position, transform.localScale);

        Gizmos.color = Color.gray;
        Gizmos.DrawWireCube(transform.position, transform.localScale);
    }
}
