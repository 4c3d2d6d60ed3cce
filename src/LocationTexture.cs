using UnityEngine;

//Store the Language texture info.
public class LocationTexture
{
	/// <summary>
	/// The loader fills only location, not id.
	/// </summary>
	public string id;
	public string location;
} 
