/*
 * Editor helper that hides renderers on the chosen layers and toggles the renderers of every
 * HE_InvisibleCollider in the scene. Changes are applied from OnDrawGizmosSelected, so they happen
 * only while this object is selected outside play mode. Start hides the collider renderers when a
 * game begins if that is enabled.
 */
using UnityEngine;

public class HE_InvisibleManager : MonoBehaviour {

	public bool setInvisibleLayers  = true;
	public LayerMask invisibleLayer;
	private int invisibleLayerOld;

	[Space(10)] public bool setInvisibleColliders = true;
	public bool hideInvisibleCollidersInGame = true;
	private bool setInvisibleOld = true;
	
	void Start ()
	{
		if(hideInvisibleCollidersInGame)
			SetCollidersRender(false);
	}

	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying)
			return;

		// Cached copies of the last applied settings make the scene-wide search run only when a
		// setting changes, not on every gizmo repaint.
		if(setInvisibleOld != setInvisibleColliders)
		{
			SetCollidersRender(setInvisibleColliders);
			setInvisibleOld = setInvisibleColliders;
		}
		if((int)invisibleLayer != invisibleLayerOld)
		{
			if(setInvisibleLayers)
				HideLayers();
			// The mask is recorded even when setInvisibleLayers is off, so turning that flag on
			// later does nothing until the mask itself changes.
			invisibleLayerOld = (int)invisibleLayer;
		}
	}

	private void SetCollidersRender(bool enabled)
	{
		HE_InvisibleCollider[] colliderArray = (HE_InvisibleCollider[])GameObject.FindObjectsOfType(typeof(HE_InvisibleCollider));
		Renderer rend;
		for (int i = 0; i < colliderArray.Length; i++) 
		{
			rend = colliderArray[i].GetComponent<Renderer>();
			if(rend)
			{
				rend.enabled = enabled;
			}
		}
	}

	private void HideLayers()
	{
		Renderer[] rendererArray = (Renderer[])GameObject.FindObjectsOfType(typeof(Renderer));
		for (int i = 0; i < rendererArray.Length; i++) 
		{
			// Renderers on any layer in the mask are hidden, and every other renderer is switched
			// back on, but for invisible colliders set hidden.
			if((invisibleLayer.value & (1 << rendererArray[i].gameObject.layer)) != 0)
				rendererArray[i].enabled = false;
			else if(setInvisibleColliders || rendererArray[i].GetComponent<HE_InvisibleCollider>() == null)
				rendererArray[i].enabled = true;
		}
	}
	
}
