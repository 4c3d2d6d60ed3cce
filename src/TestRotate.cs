/*
 * Spins the object about its local x axis at speedRot degrees per second.
 */
using UnityEngine;

public class TestRotate : MonoBehaviour {

	public float speedRot = 10f;

	void Start () {

	}

	void Update () {
		transform.Rotate(Vector3.right, speedRot * Time.deltaTime);
	}
}
