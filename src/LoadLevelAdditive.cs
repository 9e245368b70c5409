/*
 * Adds the MainGame scene to the current one on Awake, then destroys this object.
 */
using UnityEngine;

public class LoadLevelAdditive : MonoBehaviour {
	void Awake () {
		Application.LoadLevelAdditive("MainGame");
		Destroy(gameObject);
	}
}
