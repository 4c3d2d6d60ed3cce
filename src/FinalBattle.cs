/*
 * Plays a chain of comic animators, then scrolls the credits and returns to MainScene, or skips
 * straight to the credits when entered through ShowCredits. The static credits flag carries that
 * choice across the scene load, and Start clears it. Each comic is shown for the length of its
 * Animator's first clip, timed with Invoke.
 */
using UnityEngine;

public class FinalBattle : MonoBehaviour 
{
    static bool credits = false;

	[SerializeField] private Animator[] myAnims;
	[SerializeField] private GameObject TransitionIn;
	[SerializeField] private GameObject TransitionOut;
	[SerializeField] private GameObject CreditsSheet;
	[SerializeField] private GameObject CreditsGrid;
    [SerializeField] private GameObject FinalBook;
    [SerializeField] private GameObject CloseButton;

	[SerializeField] private AudioSource MusicCredits;

    private int Index;

    public static void ShowCredits()
    {
        credits = true;
        Loader.Load("FinalScene", false);
    }

	private void Start () 
	{
        if (!credits)
        {
            CloseButton.SetActive(false);
            Invoke("NextComic", myAnims[Index].runtimeAnimatorController.animationClips[0].length);
        }
        else
        {
            myAnims[0].gameObject.SetActive(false);
            CongratsToFinishGame();
        }

        // Cleared only after the else branch, since CongratsToFinishGame reads it there to skip
        // myAnims[Index - 1], which would be index -1 at that point.
        credits = false;
	}

	private void NextComic()
	{
        Index++;

		// With three animators, the calls move Index to 1 and then 2 while swapping comics, the
		// next call reaches 3 and starts the transition, and CongratsToFinishGame then hides
		// myAnims[2].
		if (Index >= myAnims.Length)
		{
			TransitionIn.SetActive (true);
			Invoke ("CongratsToFinishGame", 2f);
		}
		else
		{
			myAnims[Index - 1].gameObject.SetActive(false);

			myAnims[Index].gameObject.SetActive(true);

			Invoke ("NextComic", myAnims[Index].runtimeAnimatorController.animationClips[0].length);
		}
	}

    private void CongratsToFinishGame()
    {
        if(!credits)
		    myAnims[Index - 1].gameObject.SetActive(false);

		CreditsSheet.SetActive (true);

        TransitionOut.SetActive(true);

        MusicCredits.Play();

		LeanTween.moveLocalY (CreditsGrid, 1800f, 60f).setOnComplete (() => {
			LeanTween.alpha (FinalBook, 0f, 1f).setOnComplete (() => {
				Loader.Load ("MainScene", true);
			});
		}).setEase (LeanTweenType.linear).setDelay (2f);
	}

    public void OnClickClose()
    {
        // Cancelling the scroll keeps its completion chain from loading MainScene a second time.
        if (LeanTween.isTweening(CreditsGrid))
        {
            LeanTween.cancel(CreditsGrid);
        }

        Loader.Load("MainScene", true);
    }
}
