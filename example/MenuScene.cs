using System;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The "MainMenu" scene: UI root, main camera with SuperBlur, the menu manager with its window
/// prefabs, MainMenuStart and the background scenery.
/// </summary>
public static class MenuScene
{
	public static readonly string[] UpgradeNames = { "MainGun", "Thruster", "Drone", "RocketLauncher", "Shield", "GravitonFieldGenerator" };

	public static void Build()
	{
		GameObject uiRoot = Go("UI Root");
		Add<UIRoot>(uiRoot, "scalingStyle", UIRoot.Scaling.FixedSize, "manualHeight", 720);
		Add<UIPanel>(uiRoot);
		GameObject cam = Go("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 1f, -6f);
		cam.transform.LookAt(Vector3.zero);
		Add<Camera>(cam);
		Add<SuperBlur>(cam);
		BuildMenuManager(uiRoot);
		Add<MainMenuStart>(Go("MainMenuStart"));
		MenuBackground.Build();
	}

	/// <summary>
	/// MenuManager with every window prefab, and its loader panel under uiRoot (for messages,
	/// errors and the loader).
	/// </summary>
	public static MenuManager BuildMenuManager(GameObject uiRoot)
	{
		return Add<MenuManager>(Go("MenuManager"),
			"_statusCornerPrefab", MenuWindows.StatusCorner(),
			"_startScreenWindowPrefab", MenuWindows.StartScreen(),
			"_mainMenuWindowPrefab", MenuWindows.MainMenu(),
			"_upgradeWindowPrefab", MenuWindows.Upgrade(),
			"_purchaseWindowPrefab", MenuWindows.Purchase(),
			"_leaderBoardPrefab", MenuWindows.Leaderboard(),
			"_settingsWindowPrefab", MenuWindows.Settings(),
			"_creditsWindowPrefab", MenuWindows.Credits(),
			"_infoWindowPrefab", MenuWindows.Info(),
			"_errorWindowPrefab", MenuWindows.Error(),
			"_loaderPrefab", MenuWindows.Loader(),
			"_loaderPanel", Add<UIPanel>(Go("LoaderPanel", uiRoot)));
	}

	public static Upgrade[] Upgrades()
	{
		return Array.ConvertAll(UpgradeNames, n => Asset<Upgrade>("Upgrades/" + n));
	}

	public static Purchase[] Purchases(params string[] names)
	{
		return Array.ConvertAll(names, n => Asset<Purchase>("Purchases/" + n));
	}
}
