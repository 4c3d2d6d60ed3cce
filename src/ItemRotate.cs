/*
 * Spins the object about axis at a random speed between minSpeed and maxSpeed degrees per second,
 * only while its renderer is visible, since Start disables it until OnBecameVisible.
 */
using UnityEngine;

public class ItemRotate : MonoBehaviour {
    public float maxSpeed = 90.0f;
    public float minSpeed = 10.0f;

    public Vector3 axis = Vector3.up;
    public float currSpeed = 10;

    void Start() {
        currSpeed = Random.Range(minSpeed, maxSpeed);
        enabled = false;
    }

    void Update() {
        transform.Rotate(axis, currSpeed * Time.deltaTime);
    }

    void OnBecameVisible() {
        enabled = true;
    }

    void OnBecameInvisible() {
        enabled = false;
    }
}
