using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// The script helps you to identify all the objects that belong to the same group
/// It is used in the ObjectUpdater script to replace all the group with a prefab
/// </summary>
public class ObjectID : MonoBehaviour {

	/// <summary>
	/// Group number. Every object sharing it is replaced together by HE_ObjectUpdater.
	/// </summary>
	public int objectID;

	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying)
			return;
		
		// Searches the whole scene on every repaint while selected, and draws a 15-unit black line
		// above each group member, this one included.
		List<ObjectID> allObjects = new List<ObjectID>(GameObject.FindObjectsOfType<ObjectID>());
		List<ObjectID> foundObjects = new List<ObjectID>();
		for (int i = 0; i < allObjects.Count; i++) 
		{
			if(allObjects[i].objectID == objectID)
				foundObjects.Add(allObjects[i]);
		}
		
		Gizmos.color = Color.black;
		for (int i = 0; i < foundObjects.Count; i++) 
		{
			if(foundObjects[i] != null)
			{
				Gizmos.DrawLine(foundObjects[i].transform.position, foundObjects[i].transform.position + Vector3.up * 15);
			}
		}
	}

}
