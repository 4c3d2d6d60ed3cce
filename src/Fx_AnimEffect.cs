/*
 * Wraps an Animator's Play and Stop triggers, whose hashes are cached in Awake, and tracks
 * isPlaying alongside them. On GM's continue event both triggers are reset, so a trigger left
 * pending before the loss does not fire later.
 */
using UnityEngine;

public class Fx_AnimEffect : MonoBehaviour 
{
	public bool isPlaying = false;
	public float duration = 1.5f;

	Animator animCtrl;
	int triggerPlayID;
	int triggerStopID;
	
	void Awake()
	{
		animCtrl = GetComponent<Animator>();
		triggerPlayID = Animator.StringToHash("Play");
		triggerStopID = Animator.StringToHash("Stop");
	}

	/// <summary>
	/// Subscribed in Start and removed in OnDestroy, so a destroyed effect gets no continue.
	/// </summary>
	void Start () 
	{
		GM.OnContinue += ResetEffect;
	}

	void OnDestroy()
	{
		GM.OnContinue -= ResetEffect;
	}
	void Update () 
	{
	}

	public void Play()
	{
		isPlaying = true;
		animCtrl.SetTrigger(triggerPlayID);
	}

	public void Stop()
	{
		isPlaying = false;
		animCtrl.SetTrigger(triggerStopID);
	}

	public void ResetEffect()
	{
		isPlaying = false;
		animCtrl.ResetTrigger(triggerPlayID);
		animCtrl.ResetTrigger(triggerStopID);
    }
}
