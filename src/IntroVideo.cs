/*
 * Plays the intro movie, then loads CompanyScene directly, either after MaxWait seconds or on the
 * first released tap.
 */
using UnityEngine;

public class IntroVideo : MonoBehaviour {
	private bool canPass = false;

	[SerializeField] private float MaxWait = 0.2f;

	private void Start () 
	{
		Handheld.PlayFullScreenMovie("CnLogoMov.mov",
                                     Color.black,
                                     FullScreenMovieControlMode.CancelOnInput);

		Invoke ("OnVideoLoaded", MaxWait);
		canPass = true;
	}
	
	private void Update () 
	{
		if (Input.GetMouseButtonUp(0) && canPass)
		{
			// The pending timed call is cancelled so CompanyScene is not loaded a second time.
			if (IsInvoking("OnVideoLoaded"))
				CancelInvoke("OnVideoLoaded");

			OnVideoLoaded();
		}
	}

	private void OnVideoLoaded()
	{
		Loader.Load("CompanyScene", false);
	}

}
