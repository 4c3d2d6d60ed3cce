using UnityEngine;

/// <summary>
/// Marker component: its presence alone makes HE_InvisibleManager show or hide this object's
/// renderer.
/// </summary>
public class HE_InvisibleCollider : MonoBehaviour {
}
