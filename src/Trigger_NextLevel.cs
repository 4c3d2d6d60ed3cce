/*
 * When a collider with a PlayerBase enters, it plays the win sound, disables the camera and, after
 * loadLevelDelay, loads the next scene by build index.
 */
using UnityEngine;
using System.Collections;

public class Trigger_NextLevel : MonoBehaviour
{
	public AudioSource audioWin;
	public float loadLevelDelay = 1.0f;
	
	/// <summary>
	/// Set on the first entry and never cleared, so the win sequence runs once per scene load.
	/// </summary>
	private bool win;
	
	void OnDrawGizmos()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
		if(box)
		{
			box.isTrigger = true;
			Gizmos.DrawCube(box.center, box.size);
			Gizmos.DrawWireCube(box.center, box.size);
		}
	}
	
	void OnTriggerEnter(Collider _coll)
	{
		PlayerBase playerProp = _coll.GetComponent<PlayerBase>();
		if(playerProp == null)
			return;
		if(win)
			return;
		win = true;
		
		// Music fades only when a win clip is assigned.
		if(audioWin)
		{
			audioWin.Play();
			GM.instance.FadeOutLevelMusic();
		}
		
		GM.instance.DisableCam();
		StartCoroutine(LoadNextLevel(loadLevelDelay));
	}
	
	IEnumerator LoadNextLevel(float delay)
	{
		GM.instance.DisableCam();
		yield return StartCoroutine(CorutineUtilities.WaitForRealSeconds(delay));
		
		int actualLvl = Application.loadedLevel;
		// With 10 scenes in the build, index 9 is the last one, so 9 >= 9 loads scene 3 and clears
		// the saved Index key. Index 5 loads 6.
		if(actualLvl >= Application.levelCount - 1)
		{
			Loader.Load(3, true);

			PlayerPrefs.DeleteKey("Index");
		}
		else
		{
			Loader.Load(actualLvl + 1, true);
		}
	}
}
