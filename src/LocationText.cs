using UnityEngine;

//Store the Language text info.
public class LocationText
{
	public string text;
	public string font;
	/// <summary>
	/// -1 means the file gave no size attribute.
	/// </summary>
	public int size = -1;
}
