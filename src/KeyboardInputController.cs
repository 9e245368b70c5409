/*
 * Must sit beside a SpaceShip component, which Unity adds if it is missing.
 */
using UnityEngine;

[RequireComponent(typeof(SpaceShip))]
public class KeyboardInputController : MonoBehaviour {	
	
	private float _rotationSpeed = 200f;

	private void Start () {

	}	
}
