/*
 * Empty marker: Fx_ChildrensHide.SetVisible leaves any renderer whose object carries it untouched.
 */
using UnityEngine;

public class Fx_HideCanceller : MonoBehaviour {
}
