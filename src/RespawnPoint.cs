/*
 * A checkpoint that stores the respawn position in a static field shared by all checkpoints and
 * plays its effects when the player enters. Its static calls move the characters and camera back
 * there, and its flag effects are cleared when GM raises OnContinue.
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour 
{
	public static Vector3 respawnPoint;

	public ParticleSystem idleEffect;
	public ParticleSystem checkpointEffect;
	public ParticleSystem flagEffect;
    private bool marked = false;

	void Start () 
    {
        // Each checkpoint's Start resets it, so until one is touched the respawn position is the
        // world origin.
        respawnPoint = Vector3.zero;
        // Unsubscribed in OnDestroy, so a destroyed checkpoint gets no continue.
        GM.OnContinue += ResetEffect;
	}

    void OnDestroy()
    {
        GM.OnContinue -= ResetEffect;
    }
	

	void Update () 
    {
	    // Every checkpoint runs this, so one press of A calls Respawn once per checkpoint in the
	    // scene.
	    if(Input.GetKeyDown(KeyCode.A))
        {
            Respawn();
        }
	}

    void OnTriggerEnter(Collider _coll)
    {
        if(_coll.CompareTag("Player"))
        {
            respawnPoint = flagEffect.transform.position + Vector3.up * 0.01f;

            if(idleEffect)
            {
                idleEffect.Stop();
                idleEffect.Clear();
            }

            // marked is never cleared, so the sound and flag play only on the first entry, even
            // after ResetEffect has cleared the flag.
            if (!marked)
            {
                PlaySound.Play(GM.instance.fxWorldAudioGroup, "SFX_Checkpoint", 0.6f);
				this.CancelInvoke("ActiveFlag");
				Invoke ("ActiveFlag", 0.1f);
            }
                
			if(checkpointEffect)
			{
				checkpointEffect.Stop();
                checkpointEffect.Play();
            }

            marked = true;
        }
    }

    void ActiveFlag()
    {
        if(flagEffect)
            flagEffect.Play();
    }

    void ResetEffect()
    {
        if (flagEffect)
        {
            flagEffect.Clear();
            flagEffect.Stop();
        }
    }

    public static void Respawn()
    {
        if (GM.instance.respawnEffect)
        {
            // Lowers the effect by the 0.01 added in OnTriggerEnter, back to the flag's height;
            // the camera is then placed 2 units behind the point with following turned off.
            GM.instance.respawnEffect.transform.position = respawnPoint - Vector3.up * 0.01f;
            GM.instance.respawnEffect.Play();

            GM.instance.cameraPivot.SetFollowActive(false);
            GM.instance.cameraPivot.SetPosition(respawnPoint - Vector3.forward * 2.0f);

            GM.instance.ResetCharacters(respawnPoint, 0.7f);
            PlaySound.Play(GM.instance.fxWorldAudioGroup, "SFX_Respawn", 1.0f);
        }
        else
            GM.instance.ResetCharacters(respawnPoint, 0.0f);
    }

    public static void RespawnCamera()
    {
        GM.instance.cameraPivot.SetPosition(respawnPoint - Vector3.forward * 2.0f);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        DGizmosUtilities.DGizmos.DrawCross(flagEffect.transform.position + Vector3.up * 0.01f, 0.4f);
    }

}
