/*
 * UI marker that tracks the chasing enemy's distance and warns the player. Each LateUpdate reads
 * EnemyDog.iADog. Inside MaxEnemyDistance - 1 it hides the icon, starts an alert sound and fades
 * the level music out. After the enemy has stayed farther away for 2 seconds, it fades the alert
 * out and the music back in. It also tints the icon from a gradient and shifts the marker
 * vertically toward the enemy's projected position. GM events slide the marker in on a player
 * change, fade the alert on a loss and re-arm it on continue.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class Distancer : MonoBehaviour
{
    [SerializeField]
    private Text textDistance;
    [SerializeField]
    private Sprite ImageDog, ImageLizard;
    [SerializeField]
    private Image icon;
    /// <summary>
    /// icon must be assigned, because iconParent is read unconditionally at the end of Start.
    /// </summary>
    private Image iconParent;
    [SerializeField]
    private Camera _cam;
    [SerializeField]
    private AudioSource audioAlert;
    [SerializeField]
    private Gradient gradient;
    [Range(1, 10)]
    [SerializeField]
    private float MaxEnemyDistance = 6;
    [SerializeField]
    private float amount = 10;
    bool canAlert = true;
    Vector3 myPosition, newPos;
    Vector2 myPosRect;
    RectTransform myRect;
    bool move;
    void Start()
    {
        if (icon != null)
        {
            iconParent = icon.transform.parent.GetComponent<Image>();
        }

        myPosition = transform.localPosition;
        newPos = transform.localPosition;
        myRect = GetComponent<RectTransform>();
        myPosRect = myRect.anchoredPosition;
        if (GM.instance.currentLevel.StartWithAlien)
        {
            // When the level starts with the alien, the marker starts 100 units left and slides
            // back to its anchored x over 0.5 s on GM.ChangePlayer. LateUpdate stays idle until
            // move is set.
            myRect.anchoredPosition = myPosRect - (Vector2.right * 100);
            GM.ChangePlayer += () => 
            {
                LeanTween.value(gameObject, (v) =>
                {
                    myRect.anchoredPosition = new Vector2(v, myRect.anchoredPosition.y);
                }, myRect.anchoredPosition.x, myPosRect.x,0.5f).setOnComplete(() =>
                {
                    move = true;
                });
            };
        }
        else { move = true; }

        // A loss sets playerLose through OffAlert, which skips all alert handling, and a continue
        // clears it again.
        GM.OnContinue += () => playerLose = false;
        GM.PlayerLose += OffAlert;
        iconParent.sprite = GM.MyEnemy == GM.Enemy.Dog ? ImageDog : ImageLizard;
    }

    float clampDistance, distance;
    [Range(-1, 1)]
    [SerializeField]
    private float normalizeDanger, oldNormalizeDanger;
    bool playerLose, isAlert;
    float outCameraTime;
    Coroutine fadeRoutine;
    void LateUpdate()
    {
        // Nothing updates until an enemy exists, has measured its distance (0 before its first
        // Update) and the marker has reached its place.
        if (EnemyDog.iADog == null || EnemyDog.iADog.dist == 0 || !move) return;
        myPosition = transform.position;
        distance = EnemyDog.iADog.dist;

        if (distance >= 0)
        {
            // With MaxEnemyDistance 6, the icon shows only beyond 5 units, and the same threshold
            // starts the alert, so the icon disappears as the alert begins.
            icon.enabled = distance > MaxEnemyDistance - 1;
            iconParent.enabled = distance > MaxEnemyDistance - 1;
            if (audioAlert != null && !playerLose)
            {
                if (distance <= MaxEnemyDistance - 1)
                {
                    if (!isAlert)
                    {
                        isAlert = true;

                        // The running fade is stopped by its handle, so a fade-out cannot stop the
                        // sound of the new alert.
                        if (fadeRoutine != null) StopCoroutine(fadeRoutine);
                        if (!audioAlert.isPlaying)
                        {
                            audioAlert.Play();
                        }
                        // The fade starts from the current volume, so an interrupted fade-out
                        // rises smoothly back to 1 over 1 s.
                        fadeRoutine = StartCoroutine(FadeVolume(audioAlert, audioAlert.volume, 1, 1));
                        GM.instance.FadeOutLevelMusic();
                        outCameraTime = 0;
                    }
                    else
                    {
                        // Time out of range counts only while the enemy stays out.
                        outCameraTime = 0;
                    }
                }
                else
                {
                    if (isAlert)
                    {
                        outCameraTime += Time.deltaTime;
                        // Counts scaled deltaTime, so slow motion stretches this 2-second wait.
                        if (outCameraTime >= 2)
                        {
                            isAlert = false;
                            GM.instance.FadeInLevelMusic();
                            if (fadeRoutine != null) StopCoroutine(fadeRoutine);
                            fadeRoutine = StartCoroutine(FadeVolume(audioAlert, audioAlert.volume, 0, 2, () => audioAlert.Stop()));
                        }
                    }
                }
            }
        }

        // Example: distance 9 with max 6 gives 1.5, and 1.5 - 1 = 0.5 is the gradient midpoint.
        // Distances up to 6 map to 0, and 12 or more map to 1.
        clampDistance = distance / MaxEnemyDistance;
        icon.color = gradient.Evaluate(Mathf.Clamp((clampDistance - 1), 0, 1));

        if (EnemyDog.iADog.relativePos.y > -4 && EnemyDog.iADog.relativePos.y < 4)
        {
            myPosition = _cam.WorldToViewportPoint(EnemyDog.iADog.relativePos) * -amount;
            newPos.y = myPosition.y;
            // Vector3.Lerp clamps t to 1, so the result is newPos: x and z keep their Start values
            // and y takes the projected value.
            transform.localPosition = Vector3.Lerp(myPosition, newPos, 3);
        }
    }

    /// <summary>
    /// Fixed-length alert: fades in over 1 s, holds for time + 0.12 s, then fades out over 2 s and
    /// stops the sound.
    /// </summary>
    IEnumerator PlayAlert(float time)
    {
        if (!audioAlert.isPlaying)
        {
            audioAlert.Play();
        }
        StartCoroutine(FadeVolume(audioAlert, audioAlert.volume, 1, 1));
        yield return new WaitForSeconds(time + 0.12f);

        StartCoroutine(FadeVolume(audioAlert, audioAlert.volume, 0, 2, () => audioAlert.Stop()));
    }

    IEnumerator FadeVolume(AudioSource audio, float from, float to, float time, System.Action OnFinish = null)
    {
        float elapsedTime = 0f;
        if (time <= 0)
        {
            audio.volume = to;
            yield break;
        }

        // The loop runs one frame past time, so the last pass uses a ratio of at least 1, which
        // Lerp clamps to the target. OnFinish fires in that pass, after the volume has reached the
        // target.
        while (elapsedTime <= time + Time.deltaTime)
        {
            audio.volume = Mathf.Lerp(from, to, elapsedTime / time);
            elapsedTime += Time.deltaTime;
            if (elapsedTime > time + Time.deltaTime && OnFinish != null)
            {
                OnFinish();
            }
            yield return null;
        }
    }
    /// <summary>
    /// Same fade on unscaledDeltaTime, so it keeps progressing when the time scale is slowed or
    /// zeroed after a loss.
    /// </summary>
    IEnumerator FadeVolumeUnscale(AudioSource audio, float from, float to, float time, System.Action OnFinish = null)
    {
        float elapsedTime = 0f;
        if (time <= 0)
        {
            audio.volume = to;
            yield break;
        }

        while (elapsedTime <= time + Time.unscaledDeltaTime)
        {
            audio.volume = Mathf.Lerp(from, to, elapsedTime / time);
            elapsedTime += Time.unscaledDeltaTime;
            if (elapsedTime > time + Time.unscaledDeltaTime && OnFinish != null)
            {
                OnFinish();
            }
            yield return null;
        }
    }
    void EnableAlert() { canAlert = true; }

    void OffAlert()
    {
        playerLose = true;
        if (audioAlert == null) return;
        // Stopping the running fade keeps two fades from writing the volume at once.
        if (fadeRoutine != null) StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(FadeVolumeUnscale(audioAlert, audioAlert.volume, 0, 3, () => audioAlert.Stop()));
    }
}
