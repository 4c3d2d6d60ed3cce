using UnityEngine;

/// <summary>
/// A popup that scales in when opened and out when closed. Its tweens run in real time, so it also
/// opens while the game is paused.
/// </summary>
public class UIPopUp : MonoBehaviour
{
    /// <summary>
    /// Seconds each open or close tween takes.
    /// </summary>
    public float time = 0.2f;

    /// <summary>
    /// Hides the popup at once and takes the given seconds for its later tweens.
    /// </summary>
    public void Setup(float time)
    {
        this.time = time;
        LeanTween.cancel(gameObject);
        transform.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    public void Show(float delay)
    {
        Open(delay, null);
    }

    /// <summary>
    /// Opens the popup and calls onOpen once it is fully open.
    /// </summary>
    public void OnShow(System.Action onOpen)
    {
        Open(0f, onOpen);
    }

    /// <summary>
    /// Scales the popup away, deactivates it, then calls onHidden if there is one.
    /// </summary>
    public void Hide(System.Action onHidden)
    {
        // Cancelling drops an open still running, so its callback does not fire on a closed popup.
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.zero, time).setUseEstimatedTime(true).setOnComplete(() =>
        {
            gameObject.SetActive(false);
            if (onHidden != null)
                onHidden();
        });
    }

    void Open(float delay, System.Action onOpen)
    {
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, time).setDelay(delay).setUseEstimatedTime(true).setOnComplete(() =>
        {
            if (onOpen != null)
                onOpen();
        });
    }
}
