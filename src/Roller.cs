/*
 * Spins the object about its local Z axis at rollSpeed degrees per second. It uses MoveRotation on
 * a Rigidbody made kinematic when one is attached, and otherwise rotates the transform directly.
 */
using UnityEngine;

public class Roller : MonoBehaviour
{
	[SerializeField] private float rollSpeed = 1;

	// Use this for initialization
	void Start ()
	{
		if (rigidbody != null)
		{
			rigidbody.isKinematic = true;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (rigidbody != null)
		{
		    gameObject.rigidbody.MoveRotation(gameObject.transform.rotation * Quaternion.Euler(0f, 0f, Time.deltaTime * rollSpeed));
		}
		else
		{
			gameObject.transform.localRotation *= Quaternion.Euler( 0f, 0f, Time.deltaTime * rollSpeed );
		}
	}
}
