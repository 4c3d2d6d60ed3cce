/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

public class HE_PositionDebuger : MonoBehaviour {
}
