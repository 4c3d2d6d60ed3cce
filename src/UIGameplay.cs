using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's HUD: brings itself in when the game starts, pauses and resumes through GM.Pause,
/// opens the continue popup on a loss and runs the countdown before play resumes.
/// </summary>
public class UIGameplay : MonoBehaviour
{
    public UI_ContinueCount ContinuesCount;

    /// <summary>
    /// Full-screen overlay that AdsManager shows while an ad loads and plays.
    /// </summary>
    public GameObject blackAlpha;

    public PauseMenu pauseMenu;

    public ContinueScript continuePopUp;

    public Text countdownText;

    /// <summary>
    /// The HUD's root; it is scaled away until StartAnim brings it in.
    /// </summary>
    public GameObject hud;

    /// <summary>
    /// Time scale that was running when the game paused, restored on resume so a slow motion in
    /// progress goes on.
    /// </summary>
    private float timeScaleBeforePause = 1f;

    /// <summary>
    /// True from a resume until the pause menu has hidden; a pause meanwhile would leave the game
    /// paused with no menu.
    /// </summary>
    private bool menuHiding;

    /// <summary>
    /// Called by GM.Awake before anything else. GM.OnDestroy clears the static events, so each
    /// level subscribes anew here.
    /// </summary>
    public void Setup()
    {
        pauseMenu.gameObject.SetActive(false);
        continuePopUp.gameObject.SetActive(false);
        countdownText.gameObject.SetActive(false);
        blackAlpha.SetActive(false);
        hud.transform.localScale = Vector3.zero;

        GM.Pause += OnPause;
        GM.PlayerLose += OnPlayerLose;
    }

    /// <summary>
    /// StartGame handler: the HUD springs in.
    /// </summary>
    public void StartAnim()
    {
        LeanTween.scale(hud, Vector3.one, 0.3f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring);
    }

    /// <summary>
    /// Handler of the HUD's pause button.
    /// </summary>
    public void OnClickPause()
    {
        if (GM.canPause && !GM.inPause && !menuHiding && GM.Pause != null)
            GM.Pause(true);
    }

    void OnPause(bool pause)
    {
        if (pause)
        {
            // A second pause (the app going to background while paused) must not store the zero.
            if (!GM.inPause)
                timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0f;
            GM.inPause = true;
            pauseMenu.gameObject.SetActive(true);
            pauseMenu.Show();
        }
        else
        {
            Time.timeScale = timeScaleBeforePause;
            GM.inPause = false;
            // Hide is what clears the menu's visible flag, so it can open again on the next pause.
            menuHiding = true;
            pauseMenu.Hide(() => menuHiding = false);
        }
    }

    void OnPlayerLose()
    {
        // ContinueScript shows these again when the player continues.
        GM.instance.omnitrix.SetActive(false);
        GM.instance.pauseButton.SetActive(false);
        continuePopUp.gameObject.SetActive(true);
        continuePopUp.Show();
    }

    /// <summary>
    /// Shows 3, 2, 1 for one real second each (time may be stopped), hides the countdown, then calls
    /// onFinish.
    /// </summary>
    public void ItsTheFinalCountdown(System.Action onFinish)
    {
        StartCoroutine(Countdown(onFinish));
    }

    IEnumerator Countdown(System.Action onFinish)
    {
        countdownText.gameObject.SetActive(true);
        for (int i = 3; i > 0; i--)
        {
            countdownText.text = i.ToString();
            yield return StartCoroutine(CorutineUtilities.WaitForRealSeconds(1f));
        }
        countdownText.gameObject.SetActive(false);

        if (onFinish != null)
            onFinish();
    }
}
