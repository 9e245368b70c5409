/*
 * Turns the object about its Y axis at _spinSpeed degrees per second.
 */
using UnityEngine;

public class Spinner : MonoBehaviour {
    [SerializeField]
    private float _spinSpeed = 1;

    private void Update() {
        gameObject.transform.Rotate(0, Time.deltaTime * _spinSpeed, 0);
    }
}
