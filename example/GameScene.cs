using UnityEngine;
using static SceneKit;

/// <summary>
/// The "MainGame" scene: MainGameController with its prefabs, the HUD (the shoot stick is HUD's left
/// joystick, the steer stick its right one), the in-game MenuManager, ShipUpgradeManager with a counter
/// per upgrade, PowerUpManager, Pool, the results, game-over and high-score screens, and the wormhole.
/// </summary>
public static class GameScene
{
	public static void Build()
	{
		// Created first so MainGameController wakes before the header, which reads its countdown on enable.
		GameObject game = Go("MainGameController");
		Add<Pool>(Go("Pool"), "_preheatPoolCam", Add<Camera>(Go("PreheatCamera"), "enabled", false));
		GamePrefabs p = GamePrefabs.Build();

		GameObject ui = Go("UI Root");
		ui.layer = LayerMask.NameToLayer("UI");
		Add<UIRoot>(ui, "manualHeight", 720);
		Add<UIPanel>(ui);
		UpgradeCounterViewMediator[] counters = BuildHud(ui, p);
		MenuScene.BuildMenuManager(ui);
		Add<ShipUpgradeManager>(Go("ShipUpgradeManager"), "_upgradeLabelPrefab", p.UpgradeLabel, "_upgradeCounterViewMediator", counters);
		Add<PowerUpManager>(Go("PowerUpManager"), "_powerUpPrefabs", p.PowerUps);

		InterLevelScreenMediator results = Widget<InterLevelScreenMediator>(Go("InterLevelScreen", ui, false), "Results");
		HighScoreScreenMediator highScore = Widget<HighScoreScreenMediator>(Go("HighScoreScreen", ui, false), "HighScore",
			"_maleNames", Asset<NameList>("NameLists/Male"), "_femaleNames", Asset<NameList>("NameLists/Female"),
			"_interLevelScreenMediator", results);
		Add<UIInput>(((UILabel)Get(highScore, "_nameLabel")).gameObject);
		Set(results, "_highScoreScreenMediator", highScore);
		GameOverScreenMediator gameOver = Widget<GameOverScreenMediator>(Go("GameOverScreen", ui, false), "GameOver",
			"_continuePurchase", Asset<Purchase>("Purchases/Continue"));
		Caption(results, "_scoreLabel", "Score", "_timeLabel", "Time bonus", "_creditsLabel", "Credits", "_multiplierLabel", "Multiplier",
			"_totalLabel", "Total", "_totalValueLabel", "0", "_exitButton", "Exit", "_increaseMultiplierButton", "Invite friends");
		Caption(gameOver, "_titleLabel", "Game Over", "_continueButton", "Continue", "_endGameButton", "End game");
		Caption(highScore, "_okButton", "OK");

		GameObject camPos = Go("CameraPos");
		camPos.transform.position = new Vector3(0f, 40f, -10f);
		camPos.transform.LookAt(Vector3.zero, Vector3.forward);

		// The wormhole plays in augmented mode only (MainGameController shows it then); its particles go with it.
		GameObject wormhole = Go("Wormhole", null, false);
		Add<Animation>(wormhole, "clip", new AnimationClip { name = "Wormhole", length = 3f });
		GameObject bone = Go("WormholeBone", wormhole);
		GamePrefabs.Look(Go("WormholeMesh", bone));
		GameObject particles = Go("WormholeParticles", wormhole, false);
		Add<ParticleSystemRenderer>(particles).sharedMaterial = GamePrefabs.Mat("WormholeParticles");
		Add<ParticleSystem>(particles);
		Add<ParticlesController>(particles);
		Add<WormholeParticles>(particles);
		Add<WormholePlayer>(wormhole, "_wormholeParticles", particles);
		Add<WormholeTextureUpdater>(wormhole, "WormholeBone", bone);

		MainGameController mgc = Add<MainGameController>(game, "_spaceShipPrefab", p.Ship, "_creditPrefab", p.Credit,
			"_regularCamPrefab", p.Camera, "_cameraPos", camPos, "_laserBeamPrefab", p.Laser, "_rocketPrefab", p.Rocket,
			"_dronePrefab", p.Drone, "_wormHole", wormhole, "_wormHoleParticles", particles,
			"_interLevelScreenMediator", results, "_gameOverScreenMediator", gameOver);
		for (int i = 0; i < p.Asteroids.Length; i++)
			Set(mgc, "_asteroidPrefabsLevel" + i, p.Asteroids[i]);
	}

	/// <summary>
	/// The HUD: HudRoot (sticks, shield button and bar, pause and close buttons, hint indicators, upgrade
	/// counters), the header (time, credits, lives) and the AR scanner label with its close button.
	/// </summary>
	static UpgradeCounterViewMediator[] BuildHud(GameObject ui, GamePrefabs p)
	{
		GameObject hud = Go("HUD", ui);
		GameObject root = Go("HudRoot", hud);
		Add<UIWidget>(root);
		GameObject shoot = Stick(root, ui, "ShootJoystick", 1f, -572, -60);
		GameObject steer = Stick(root, ui, "SteerJoystick", 0f, 60, 572);
		// The shield button overlaps the steer stick's inner edge, so it passes presses and drags on to it.
		GameObject shield = Go("ShieldButton", root);
		Anchor(Add<UISprite>(shield), ui, 0.5f, -377, 123, 60, 300);
		Add<ShieldButton>(shield, "_associatedJoystic", steer);
		GameObject bar = Go("ShieldBar", shield);
		Add<UISprite>(bar);

		UpgradeCounterViewMediator[] counters = new UpgradeCounterViewMediator[MenuScene.UpgradeNames.Length];
		GameObject counterRoot = Go("Counters", root);
		for (int i = 0; i < counters.Length; i++)
		{
			string id = MenuScene.UpgradeNames[i];
			counters[i] = Widget<UpgradeCounterViewMediator>(Go("Counter" + id, counterRoot), "Counter" + id, "_upgrade", p.Upgrades[id]);
		}

		GameObject header = Go("Header", hud);
		UIWidget[] lives = new UIWidget[3];
		for (int i = 0; i < lives.Length; i++)
		{
			lives[i] = Add<UISprite>(Go("Life" + i, header));
			Add<UISprite>(Go("Left", lives[i].gameObject));
			Add<UISprite>(Go("Right", lives[i].gameObject));
		}
		Widget<HeaderViewMediator>(header, "Header", "_liveBar", lives);

		GameObject scanning = Go("ScanningLabel", hud);
		Add<UILabel>(scanning, "text", "Point the camera at the marker");
		Add<HUD>(hud, "_hudRoot", root, "_shieldButton", shield, "_shieldBar", bar, "_leftJoyStick", shoot, "_rightJoyStick", steer,
			"_scanningLabel", scanning, "_pauseButton", Button(root, "PauseButton", "Pause"),
			"_closeButton", Button(root, "CloseButton", "Close"), "_closeScanningButton", Button(scanning, "CloseScanningButton", "Close"), "_header", header,
			"_steerIndicator", Indicator(root, ui, "SteerIndicator", 0.5f, 170, 556, "Drag to steer"),
			"_shootIndicator", Indicator(root, ui, "ShootIndicator", 0.5f, -556, -170, "Drag to shoot"),
			"_shieldIndicator", Indicator(root, ui, "ShieldIndicator", 0.5f, 74, 460, "Hold for shield"));
		return counters;
	}

	/// <summary>A 512-unit stick anchored to the bottom of the screen, with its thumb.</summary>
	static GameObject Stick(GameObject parent, GameObject ui, string name, float relative, int left, int right)
	{
		GameObject go = Go(name, parent);
		Anchor(Add<UISprite>(go, "width", 512, "height", 512), ui, relative, left, right, 60, 572);
		Add<NGUIJoystick>(go, "_thumb", Add<UISprite>(Go("Thumb", go)));
		return go;
	}

	/// <summary>A hint sprite whose first child is its label, as HUD.SetFlipControls mirrors them about the centre.</summary>
	static GameObject Indicator(GameObject parent, GameObject ui, string name, float relative, int left, int right, string text)
	{
		GameObject go = Go(name, parent);
		Anchor(Add<UISprite>(go), ui, relative, left, right, 600, 660);
		Anchor(Add<UILabel>(Go(name + "Label", go), "text", text), go, 0.5f, -144, 144, -20, 20);
		return go;
	}

	static GameObject Button(GameObject parent, string name, string caption)
	{
		GameObject go = Go(name, parent);
		Add<UISprite>(go);
		Add<UIButton>(go);
		Add<UILabel>(Go("Label", go), "text", caption);
		return go;
	}

	/// <summary>Texts of the fixed labels and button captions (a "Label" child) that no script writes.</summary>
	static void Caption(Component c, params string[] fieldsAndTexts)
	{
		for (int i = 0; i + 1 < fieldsAndTexts.Length; i += 2)
		{
			Component w = (Component)Get(c, fieldsAndTexts[i]);
			(w as UILabel ?? Add<UILabel>(Go("Label", w.gameObject))).text = fieldsAndTexts[i + 1];
		}
	}

	/// <summary>Left and right anchors at one relative point of target, bottom and top at its bottom edge.</summary>
	static void Anchor(UIRect w, GameObject target, float relative, int left, int right, int bottom, int top)
	{
		w.leftAnchor.target = w.rightAnchor.target = w.bottomAnchor.target = w.topAnchor.target = target.transform;
		w.leftAnchor.relative = w.rightAnchor.relative = relative;
		w.bottomAnchor.relative = w.topAnchor.relative = 0f;
		w.leftAnchor.absolute = left;
		w.rightAnchor.absolute = right;
		w.bottomAnchor.absolute = bottom;
		w.topAnchor.absolute = top;
	}

	/// <summary>
	/// A widget with its mediator; the unset widget fields become children named prefix + field
	/// (e.g. "_nextButton" of the results screen is "ResultsNextButton"), the screens' flare emitters too.
	/// </summary>
	static T Widget<T>(GameObject go, string prefix, params object[] fields) where T : Component
	{
		Add<UIWidget>(go);
		T c = Add<T>(go, fields);
		if (c is InterLevelScreenMediator || c is GameOverScreenMediator || c is HighScoreScreenMediator)
			Set(c, "_flareEmitter", Add<ParticleEmitter>(Go(prefix + "Flares", go)));
		Fill(c);
		foreach (Transform child in go.transform)
		{
			if (child.name.StartsWith("_"))
				child.name = prefix + char.ToUpper(child.name[1]) + child.name.Substring(2);
		}
		return c;
	}
}
