/*
 * Holds per-player state and tuning values. Because it derives from PlayerBase, its properties
 * accessor looks up a PlayerProperties on the same GameObject.
 */
using UnityEngine;

public class PlayerProperties : PlayerBase
{
	public Transform itemRepository;
	public int position { get; set; }
	public int finalPosition { get; set; }
	public Vector3 characterOPos { get; private set; }
	public Vector3 startPos { get; set; }
	public Vector3 endPos { get; set; }
	public float percentage { get; set; }
	public float distanceFromMain { get; set; }
	public bool inSpecial { get; set; }
	public System.Action<int, int> positionChange;
	
	public GameObject character;
	public float itemAttractDistance = 1.1f;
	public float itemAttractSpeed = 0.2f;
	
	void Awake()
	{
		// Stores the character's starting local position once. character must be assigned in the
		// inspector before Awake runs, or this throws.
		characterOPos = character.transform.localPosition;
	}
}
