using UnityEngine;

public class SetAugmentationSize : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		ImageTargetBehaviour target = GetComponent<ImageTargetBehaviour>();
		float augmentSizeFrac = UserManager.AugmentationSize;

		// 2 is the base size
		float size = 2 + (1- augmentSizeFrac) * 20;
		target.SetWidth(size);
		target.SetHeight(size);
		// Runs once, then disables itself.
		enabled = false;
		DebugLog.Log("AugmentationSize set");
	}
}
