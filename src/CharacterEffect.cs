/*
 * Plays sounds and particles for events raised by a CharMove_CharacterCtrl. Start builds a landing
 * particle instance under this object and subscribes one handler per event, so character must be
 * assigned before Start. Handlers either randomise volume and pitch on dedicated AudioSources or
 * route clips through PlaySound.PlayRandomPitch with a mixer group. Sliding keeps running until a
 * false call or a reset stops it.
 */
using UnityEngine;

public class CharacterEffect : MonoBehaviour
{
    public ParticleSystem particleOmnitrix;
    public ParticleSystem prcleSlide;
    public AudioSource audioSlide;
    public AudioSource audioJump;
    public AudioSource audioForceLanding;
    public GameObject prclePrefabLanding;
    public AudioSource audioLanding;
    public CharMove_CharacterCtrl character;

    public UnityEngine.Audio.AudioMixerGroup audioGroup;
    public AudioClip footSteps;

    public UnityEngine.Audio.AudioMixerGroup audioGroupHits;
    public AudioClip[] hitHead;
    public AudioClip[] hitStand;
    public AudioClip hitRoll;
    public AudioClip thudMove;

    ParticleSystem part;
    void Start()
    {
        // The landing particle is parented here at local zero so it follows the character, and
        // OnGround replays it on each landing.
        part = Instantiate(prclePrefabLanding).GetComponent<ParticleSystem>();

        part.transform.parent = transform;
        part.transform.localPosition = Vector3.zero;

        character.OnGround += OnGround;
        character.OnSlide += OnSlide;
        character.OnJump += OnJump;
        character.OnForceLanding += OnForceLanding;
        character.OnResetCharacter += ResetEffects;
        character.OnFootStep += FootStep;
        character.OnHitHead += HitHead;
        character.OnHitStand += HitStand;
        character.OnEdgeUp += EdgeUp;
    }

    void Update()
    {
    }

    void OnJump()
    {
        audioJump.volume = Random.Range(0.95f, 1.0f);
        audioJump.pitch = Random.Range(1.0f, 1.8f);
        audioJump.Play();
    }

    void OnForceLanding()
    {
        audioForceLanding.volume = Random.Range(0.8f, 1.0f);
        audioForceLanding.pitch = Random.Range(0.5f, 1.3f);
        audioForceLanding.Play();
    }

    void OnGround()
    {
        audioLanding.volume = Random.Range(0.6f, 0.9f);
        audioLanding.pitch = Random.Range(1.0f, 2.5f);
        audioLanding.Play();
        part.Play();
    }

    void OnSlide(bool play)
    {
        // Repeated true calls keep a single loop, because audio and particles start only when not
        // already running. Volume is re-read from SoundEffectsStatic.Volume on every call.
        if (play)
        {
            audioSlide.volume = 1f * SoundEffectsStatic.Volume;
            if (!audioSlide.isPlaying)
            {
                audioSlide.Play();
            }
            if (!prcleSlide.isPlaying)
            {
                prcleSlide.Play();
                // Clear removes particles still alive from the previous slide, since Stop lets
                // existing particles finish.
                prcleSlide.Clear();
            }
        }
        else
        {
            audioSlide.Stop();
            prcleSlide.Stop();
        }
    }

    void FootStep()
    {
        PlaySound.PlayRandomPitch(audioGroup, footSteps, 1, 1.7f, Random.Range(0.8f, 1.0f));
    }

    void HitHead()
    {
        // The integer Random.Range excludes its upper bound, so any index can be picked. hitHead
        // and hitStand must be non-empty.
        PlaySound.PlayRandomPitch(audioGroupHits, hitHead[Random.Range(0, hitHead.Length)], 1, 1.7f, Random.Range(0.9f, 1.0f));
    }

    void HitStand()
    {
        PlaySound.PlayRandomPitch(audioGroupHits, hitStand[Random.Range(0, hitStand.Length)], 1, 1.7f, Random.Range(0.9f, 1.0f));
        // A stand hit layers the roll clip on top of the chosen stand clip.
        PlaySound.PlayRandomPitch(audioGroupHits, hitRoll, 1, 1f, Random.Range(0.9f, 1.0f));
    }

    void EdgeUp()
    {
        PlaySound.PlayRandomPitch(audioGroup, thudMove, 1, 1f, Random.Range(0.9f, 1.0f));
    }

    public void OmnitrixShine()
    {
        // Stopping before Play restarts the effect from its beginning even if it is still running.
        particleOmnitrix.Stop();
        particleOmnitrix.Play();
    }

    void ResetEffects()
    {
        audioSlide.Stop();
        prcleSlide.Stop();
        prcleSlide.Clear();
    }
}
