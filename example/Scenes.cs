using UnityEngine;

/// <summary>
/// The scene builder the engine calls by name on each level load.
/// </summary>
public static class Scenes
{
	public static void Build(string name)
	{
		switch (name)
		{
			case "Init": InitScene.Build(); break;
			case "MainMenu": MenuScene.Build(); break;
			case "MainGame": GameScene.Build(); break;
			case "AugmentedMainGame": AugmentedScene.Build(); break;
			default: Debug.LogError("Level '" + name + "' is not in the build"); break;
		}
	}
}
