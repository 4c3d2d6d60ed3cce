/*
 * Drives the continue popup. Show resets every element to hidden, and the popup's shown callback
 * runs a chained tween sequence: the counter scales in, the hand light fills, the buttons fade and
 * shrink in, and only then are the buttons enabled and the particles started. OnContinue plays the
 * sequence backwards, hides the popup, respawns the camera and runs a countdown. OnContinueFinish
 * then resumes the run and spends one continue. While this object is enabled, pausing is blocked
 * through GM.canPause.
 */
using UnityEngine;
using UnityEngine.UI;
public class ContinueScript : MonoBehaviour
{
    [SerializeField]
    private Text continuesText;
    [SerializeField]
    private Image HandLight;
    private System.Action ShowAdsCallback;
    [SerializeField]
    private Image ButtonContinue, ButtonCancel, CancelIcon, ContinueIcon;
    /// <summary>
    /// These are fetched from the images in Start. ShowAnimation and OnContinue use them, so Start
    /// must run before either.
    /// </summary>
    private Button Continue, Cancel;
    [SerializeField]
    private ParticleSystem[] Particles;
    [SerializeField]
    private UIPopUp popUp;

    /// <summary>
    /// Base duration in seconds that every tween scales from. For example, the hand fill takes 3 ×
    /// 0.15 = 0.45 s and the Cancel delay is 0.5 × 0.15 = 0.075 s.
    /// </summary>
    private float currentamount = 0.15f;
    void Start()
    {
        Continue = ButtonContinue.GetComponent<Button>();
        Cancel = ButtonCancel.GetComponent<Button>();
    }
    public void Show()
    {
        continuesText.text = UserInfo.playerContinues.ToString();
        // Sets the exact starting values the tweens animate from: the counter at zero scale, an
        // empty hand light, and buttons at 1.25 scale and fully transparent.
        continuesText.transform.parent.localScale = Vector3.zero;
        HandLight.fillAmount = 0;
        ButtonContinue.transform.localScale = Vector3.one * 1.25f;
        ButtonCancel.transform.localScale = Vector3.one * 1.25f;
        ButtonCancel.color = new Color(1, 1, 1, 0);
        CancelIcon.color = new Color(1, 1, 1, 0);
        ButtonContinue.color = new Color(1, 1, 1, 0);
        ContinueIcon.color = new Color(1, 1, 1, 0);
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].gameObject.SetActive(false);
        }
        // The animation starts only once the popup reports it is shown.
        popUp.OnShow(() => ShowAnimation());
    }

    void ShowAnimation()
    {
        // Both buttons stay disabled until the Continue fade completes, so neither can be pressed
        // mid-animation.
        Continue.enabled = false;
        Cancel.enabled = false;
        AdsManager.CoutdownToRequestAds();

        // setUseEstimatedTime(true) runs the tweens on unscaled time, so they still play while the
        // game's time scale is slowed.
        LeanTween.scale(continuesText.transform.parent.gameObject, Vector3.one, currentamount).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring).setDelay(currentamount).setOnComplete(
                () =>
                {
                    LeanTween.value(HandLight.gameObject, (v) =>
                            {
                                // The clamp keeps fillAmount within 0..1, because spring easing
                                // can pass beyond the end value.
                                HandLight.fillAmount = Mathf.Clamp(v, 0, 1);
                            }, 0, 1, currentamount * 3).setEase(LeanTweenType.easeSpring).setUseEstimatedTime(true).setOnComplete(() =>
                                {
                                    // On both scale and fade, Cancel trails Continue by half a
                                    // step.
                                    LeanTween.scale(ButtonCancel.gameObject, Vector3.one, currentamount).setUseEstimatedTime(true).setDelay(currentamount * 0.5f);
                                    LeanTween.scale(ButtonContinue.gameObject, Vector3.one, currentamount).setUseEstimatedTime(true);
                                    LeanTween.value(ButtonCancel.gameObject, ((val) =>
                                        {
                                            ButtonCancel.color = new Color(1, 1, 1, val);
                                            CancelIcon.color = ButtonCancel.color;
                                        }
                                    ), 0, 1, currentamount).setUseEstimatedTime(true).setDelay(currentamount * 0.5f);
                                    LeanTween.value(ButtonContinue.gameObject, ((val) =>
                                        {
                                            ButtonContinue.color = new Color(1, 1, 1, val);
                                            ContinueIcon.color = ButtonContinue.color;
                                        }
                                    ), 0, 1, currentamount).setUseEstimatedTime(true).setOnComplete(() =>
                                    {
                                        Continue.enabled = true;
                                        Cancel.enabled = true;
                                    });
                                    for (int i = 0; i < Particles.Length; i++)
                                    {
                                        Particles[i].gameObject.SetActive(true);
                                        Particles[i].Play();
                                    }
                                });
                });
    }

    void OnEnable()
    {
        GM.canPause = false;
    }

    void OnDisable()
    {
        GM.canPause = true;
    }

    public void OnContinue()
    {
        // Disabling both buttons at once prevents a second press while the reverse animation runs.
        Continue.enabled = false;
        Cancel.enabled = false;
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].Stop();
        }
        // Reverses the intro. Here the Continue fade carries the delay, so its completion, at
        // 0.075 + 0.15 = 0.225 s, ends the button phase.
        LeanTween.scale(ButtonCancel.gameObject, Vector3.one * 1.25f, currentamount).setUseEstimatedTime(true).setDelay(currentamount * 0.5f);
        LeanTween.scale(ButtonContinue.gameObject, Vector3.one * 1.25f, currentamount).setUseEstimatedTime(true);
        LeanTween.value(ButtonCancel.gameObject, ((val) =>
        {
            ButtonCancel.color = new Color(1, 1, 1, val);
            CancelIcon.color = ButtonCancel.color;
        }
            ), 1, 0, currentamount).setUseEstimatedTime(true);
        LeanTween.value(ButtonContinue.gameObject, ((val) =>
        {
            ButtonContinue.color = new Color(1, 1, 1, val);
            ContinueIcon.color = ButtonContinue.color;
        }
        ), 1, 0, currentamount).setUseEstimatedTime(true).setDelay(currentamount * 0.5f).setOnComplete(() =>
        {
            LeanTween.value(HandLight.gameObject, (v) =>
                            {
                                HandLight.fillAmount = Mathf.Clamp(v, 0, 1);
                            }, 1, 0, currentamount * 3).setEase(LeanTweenType.easeSpring).setUseEstimatedTime(true);
            // The counter shrinks after a 0.3 s delay, overlapping the 0.45 s hand-light drain.
            // Its completion hides the popup.
            LeanTween.scale(continuesText.transform.parent.gameObject, Vector3.zero, currentamount).setUseEstimatedTime(true).setOnComplete(() =>
            {
                popUp.Hide(() =>
                {
                    // Only the camera is respawned before the countdown. The player respawn and
                    // the spent continue wait for the countdown's callback.
                    RespawnPoint.RespawnCamera();
                    GM.instance.uiGameplay.ItsTheFinalCountdown(()=> { OnContinueFinish(); });
                });
            }).setDelay(currentamount * 2);
        });
    }
    /// <summary>
    /// Order matters: the enemy resumes, one continue is spent and the HUD is refreshed, the
    /// remaining count is sent to analytics, and time scale is restored before the player respawns.
    /// Disabling this object re-allows pausing through OnDisable before GM.OnContinue subscribers
    /// run.
    /// </summary>
    void OnContinueFinish()
    {
        GM.instance.dogEnemy.DogState = EnemyDog.EnemyState.running;
        UserInfo.playerContinues--;
        GM.instance.uiGameplay.ContinuesCount.ShowOmnitrixQuantity();
        Analytics.SendGA(Application.loadedLevelName + ":Continue", UserInfo.playerContinues);
        GM.instance.slowMotion.RestartTimeScale();
        RespawnPoint.Respawn();
        GM.instance.omnitrix.SetActive(true);
        GM.instance.pauseButton.SetActive(true);
        gameObject.SetActive(false);
        if (GM.OnContinue != null)
            GM.OnContinue();
    }
    public void OnRestart()
    {
        // Always reloads the scene named Level1_City, whatever level is current.
        Loader.Load("Level1_City", true);
    }

}
