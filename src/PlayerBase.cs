/*
 * Gives player scripts lazy, cached access to the PlayerProperties component on the same
 * GameObject.
 */
using UnityEngine;

public class PlayerBase : MonoBehaviour
{
	private PlayerProperties _properties;

	public PlayerProperties properties
	{
		get
		{
			if(_properties == null)
				_properties = GetComponent<PlayerProperties>();
			return _properties;
		}
	}
}
