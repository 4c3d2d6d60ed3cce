using UnityEngine;
using UnityEngine.UI;

public class UI_ContinueCount : MonoBehaviour 
{
	[SerializeField]
    private Text continueCount;
	
	private int oldContinues;
	public ParticleSystem prcleGetContinue;
	/// <summary>
	/// Tracks the panel's current scale, so the 0.15s tween runs only when the count crosses zero.
	/// </summary>
	private bool scaled = true;
	
	public void ShowOmnitrixQuantity()
	{
        if (UserInfo.playerContinues > 0 && !scaled)
        {
			LeanTween.scale(continueCount.transform.parent.gameObject, Vector3.one, 0.15f).setUseEstimatedTime(true);
			scaled = true;
		}
		if (UserInfo.playerContinues <= 0 && scaled)
        {
			LeanTween.scale(continueCount.transform.parent.gameObject, Vector3.zero, 0.15f).setUseEstimatedTime(true);
			scaled = false;
		}
        // At zero the text keeps its last value, since the panel is scaled away.
        if (UserInfo.playerContinues > 0)
			continueCount.text = UserInfo.playerContinues.ToString();
		// Sound and particles fire only when the count rises; every count, a drop too, is
		// recorded in oldContinues, so a later rise back is celebrated again.
		if(oldContinues < UserInfo.playerContinues){
			PlaySound.Play(GM.instance.fxUIAudioGroup, "SFX_Get_Continue", 1);
			if(prcleGetContinue)
				prcleGetContinue.Play();
		}
		oldContinues = UserInfo.playerContinues;
	}
}
