using UnityEngine;

//Store the Language audio info.
public class LocationAudio
{
	/// <summary>
	/// The loader fills only location, not id.
	/// </summary>
	public string id;
	public string location;
}
