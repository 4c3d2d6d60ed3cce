using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// This script helps you replace obejcts with aprefab. 
/// It presume that all the objects that need to be replaced with the prefab
/// have the ObjectID script. The script will find all the objectd with the same
/// objectID and will replace them vith the prefab you want. All the object name,
/// transform and parent information will be copied to the new object.
///
/// Note: Sometimes, even after pressing the replaceObjectsWithPrefab button in the inspector
/// the objects aren't removed from the scene. This is probably becouse of a thread issue with Unity, that 
/// DestroyImmediate doesn't completelly remove the object from the scene when called from the editor.
/// Try to press the button agan or make any transformation is the scene to remove the deleted objects.
/// </summary>
public class HE_ObjectUpdater : MonoBehaviour {
	
	public GameObject prefab;
	public int objectID;
	public bool findObjectsWithID;
	public List<ObjectID> targetObjects;
	
	public bool replaceObjectsWithPrefab;
	public Color gizmosColor  = Color.magenta;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	void OnDrawGizmos()
	{
		if(Application.isPlaying)
			return;
		
		// The object is renamed on every edit-mode repaint, which keeps the updater easy to find
		// in the hierarchy.
		gameObject.name = "_HEObjectUpdater";
	}
	
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying)
			return;
		
		if(findObjectsWithID)
		{
			// The inspector bools act as one-shot buttons. They are cleared before the work, so it
			// runs once per click.
			findObjectsWithID  = false;
			List<ObjectID> allObjects = new List<ObjectID>(GameObject.FindObjectsOfType<ObjectID>());
			// The list is rebuilt from scratch, so objects found with an earlier ID are dropped.
			targetObjects.Clear();
			for (int i = 0; i < allObjects.Count; i++) 
			{
				if(allObjects[i].objectID == objectID)
					targetObjects.Add(allObjects[i]);
			}
		}
		if(replaceObjectsWithPrefab)
		{
			replaceObjectsWithPrefab = false;
			GameObject currentObject = null;
			for (int i = 0; i < targetObjects.Count; i++) 
			{
				// Objects already replaced by an earlier press are skipped.
				if(targetObjects[i] == null)
					continue;
				currentObject = Instantiate(prefab);
				
				// The new instance always ends up carrying the replaced object's ID, even when the
				// prefab has no ObjectID, so the group can be found and replaced again.
				ObjectID newObjectID = currentObject.GetComponent<ObjectID>();
				if(!newObjectID)
					newObjectID = currentObject.AddComponent<ObjectID>();
				newObjectID.objectID = targetObjects[i].objectID;
				
				currentObject.name = targetObjects[i].name;
				// The parent is set before position and rotation, which are world values, so the
				// copy lands where the original was.
				currentObject.transform.parent = targetObjects[i].transform.parent;
				currentObject.transform.position = targetObjects[i].transform.position;
				currentObject.transform.rotation = targetObjects[i].transform.rotation;
				currentObject.transform.localScale = targetObjects[i].transform.localScale;
				
				DestroyImmediate(targetObjects[i].gameObject);
			}
		}
		
		Gizmos.color = gizmosColor;
		for (int i = 0; i < targetObjects.Count; i++) 
		{
			// Entries destroyed by a replace stay in the list as destroyed references, and the
			// null check skips them.
			if(targetObjects[i] != null)
			{
				Gizmos.DrawLine(targetObjects[i].transform.position, targetObjects[i].transform.position + Vector3.up * 15);
			}
		}
	}
}
