using UnityEngine;

public class Fx_ChildrensHide : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void HideFragments()
	{
		SetVisible(false);
	}

	/// <summary>
	/// Renderers on objects that carry Fx_HideCanceller keep their state, so those parts stay
	/// visible.
	/// </summary>
	public void SetVisible(bool visible)
	{
		var childs = transform.GetComponentsInChildren<Renderer>();
		
		foreach (var child in childs)
		{
			if(child.GetComponent<Fx_HideCanceller>() == null)
				child.enabled = visible;
		}
	}
}
