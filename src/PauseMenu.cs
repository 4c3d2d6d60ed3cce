/*
 * A pause pop-up whose continue, restart and close buttons and title grow in one after another
 * when shown, and shrink in the same order before it hides. The tweens use estimated time, so they
 * still run while the game is paused. visible blocks a second Show until Hide's final callback
 * clears it.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private UIPopUp popUp;

    [SerializeField]
    private GameObject btnContinue;

    [SerializeField]
    private GameObject btnRestart;

    [SerializeField]
    private GameObject btnClose;

    [SerializeField]
    private GameObject txPausa;

    private bool visible = false;

    public void Show()
    {
        if (visible) return;

        popUp.time = 0.1f;
        btnContinue.transform.localScale = btnRestart.transform.localScale = btnClose.transform.localScale = txPausa.transform.localScale = Vector3.zero;

        popUp.OnShow(() =>
        {
            // Delays of 0, 0.1, 0.15 and 0.2 seconds stagger the four items.
            LeanTween.scale(btnContinue.gameObject, Vector3.one, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring);
            LeanTween.scale(txPausa, Vector3.one, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring).setDelay(0.1f);
            LeanTween.scale(btnRestart.gameObject, Vector3.one, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring).setDelay(0.15f);
            LeanTween.scale(btnClose.gameObject, Vector3.one, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring).setDelay(0.2f);
        });

        visible = true;
    }

    public void Hide(System.Action HCallback = null)
    {
        HideAnimation(() => { popUp.Hide(HCallback); visible = false; });
    }

    public void OnClickContinue()
    {
        // Continue runs the shrink, then the gameplay countdown, then unpauses if anything listens
        // to GM.Pause; the pop-up and visible are left as they are.
        HideAnimation(() => GM.instance.uiGameplay.ItsTheFinalCountdown(() =>
        {
            if (GM.Pause != null)
                GM.Pause(false);
        }));
    }

    void HideAnimation(System.Action HCallback = null)
    {
        LeanTween.scale(btnContinue.gameObject, Vector3.zero, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring);
        LeanTween.scale(txPausa, Vector3.zero, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring).setDelay(0.1f);
        LeanTween.scale(btnRestart.gameObject, Vector3.zero, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring).setDelay(0.15f);
        // Only the last item carries the callback, since it finishes last, at 0.35 seconds.
        LeanTween.scale(btnClose.gameObject, Vector3.zero, 0.15f).setUseEstimatedTime(true).setEase(LeanTweenType.easeSpring).setDelay(0.2f).setOnComplete(() => { if (HCallback != null) HCallback(); });
    }

    public void OnClickRestart()
    {
        Loader.Load("Level1_City", true);
    }

    public void OnClickRestartThisLevel()
    {
        // Reloads whatever level is open now, through the intermediate scene.
        Loader.Load(Application.loadedLevelName, true);
    }

    public void OnClickQuit()
    {
        Loader.Load("MainScene", true);
    }
}
