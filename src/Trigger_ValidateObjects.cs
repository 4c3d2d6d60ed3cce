/*
 * Records in PlayerPrefs, under DataID, that a player or alien passed through. Once that key
 * exists, sets every object in Objects to ShowObjects. The objects are updated at Start and on
 * each GM.OnContinue, not on entry itself. For example, with ShowObjects false, reaching the
 * trigger hides the objects after the next continue or scene start.
 */
using UnityEngine;

public class Trigger_ValidateObjects : MonoBehaviour
{
    public GameObject[] Objects;
    public bool ShowObjects = false;
    
    public string DataID = string.Empty;

    public void Start()
    {
        GM.OnContinue += ValidingObjects;
        ValidingObjects();
    }
    
	void ValidingObjects()
	{
        // Only the key's presence matters, not its stored value.
        if (PlayerPrefs.HasKey(DataID))
        {
            for (int i = 0; i < Objects.Length; i++)
			{
				Objects[i].SetActive(ShowObjects);
			}
        }
	}
	
	void OnTriggerEnter (Collider _coll)
	{
		CharMove_CharacterCtrl player = _coll.GetComponent<CharMove_CharacterCtrl>();
        AlienTransformation alien = _coll.GetComponent<AlienTransformation>();

        if (player != null || alien != null)
        {
            // Written once, so later passes leave the stored value unchanged.
            if(!PlayerPrefs.HasKey(DataID))
                PlayerPrefs.SetInt(DataID, 1);
        }
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying) { return; }
	}

	// Dibuja la forma
	void OnDrawGizmos()
	{
        Gizmos.color = new Color(0f, 3f, 0.5f, 0.2f);
		BoxCollider box = GetComponent<BoxCollider>();
		Gizmos.matrix = transform.localToWorldMatrix;
		if(box)
		{
			if(!box.enabled) { return; }
			box.isTrigger = true;
			Gizmos.DrawCube(box.center, box.size);
			Gizmos.DrawWireCube(box.center, box.size);
		}
	}
}
