using UnityEngine;
using static SceneKit;

/// <summary>
/// The "AugmentedMainGame" scene: the AR camera looking at the play field, the image target tagged
/// "VuforiaTarget" (sized from the setting), and LoadLevelAdditive, which brings in "MainGame".
/// </summary>
public static class AugmentedScene
{
	public static void Build()
	{
		GameObject cam = Go("ARCamera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 30f, -20f);
		cam.transform.LookAt(Vector3.zero);
		Add<Camera>(cam, "fieldOfView", 30f);
		Add<AudioListener>(cam);
		Add<QCARBehaviour>(cam);
		Add<WebCamBehaviour>(cam);

		GameObject target = Go("ImageTarget");
		target.tag = "VuforiaTarget";
		Add<ImageTargetBehaviour>(target);
		Add<SetAugmentationSize>(target);

		Add<LoadLevelAdditive>(Go("LoadLevelAdditive"));
	}
}
