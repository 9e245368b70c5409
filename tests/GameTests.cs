/*
 * Exercises the running game directly: waves of asteroids that split when destroyed, the upgrades
 * that arm the ship, power-ups, the shield and pause. Each test opens a game through OpenGame,
 * which sets upgrade levels between the menu and the upgrade window, then mixes script commands
 * run by TestKit.More with direct changes to scene objects, reaching private fields through
 * SceneKit. Level reads an asteroid's size level, where 4 is the smallest, and Live leaves pooled
 * objects out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>Both sticks used: the shoot stick held to the right, the steer stick pushed up once and let go.</summary>
	public const string StartWave = "press ShootJoystick\ndrag ShootJoystick 60 0\npress SteerJoystick\ndrag SteerJoystick 0 80\nrelease SteerJoystick\n";

	/// <summary>Goes from the upgrade window into the game on a device that has started once, with these upgrade levels.</summary>
	public static MainGameController OpenGame(params (string Id, int Level)[] levels)
	{
		string device = TestKit.KnownDevice();
		TestKit.Play("wait 1\nclick StartButton\nwait 1\nclick MenuOldschoolGameplayButton\nwait 1", device);
		// The levels are written between the menu and the upgrade window, so entering the game
		// applies them; both the unlocked and the current level are set for each id.
		foreach ((string id, int level) in levels)
		{
			UserManager.SetMaxUnlockedUpgradeLevel(id, level);
			UserManager.SetCurrentUpgradeLevel(id, level);
		}
		TestKit.More("click UpgradeNextButton\nwait 2");
		return MainGameController.Instance;
	}

	static int Level(GameObject asteroid)
	{
		return asteroid.GetComponent<Asteroid>()._level;
	}

	static List<T> Live<T>() where T : Poolable
	{
		// Pooled objects stay in the scene, so only the ones out of the pool count as live.
		return Object.FindObjectsOfType<T>().Where(p => !p.Pooled).ToList();
	}

	[Fact]
	public void AClearedWaveShowsTheResultsAndNextStartsALargerOne()
	{
		MainGameController game = OpenGame();
		string output = TestKit.More("show\n" + StartWave + "wait 1\nshow");
		Assert.Contains("HeaderTimeLabel: 02:00", output.Split("> show")[1]);
		Assert.Contains("HeaderTimeLabel: 01:59", output.Split("> show")[2]);
		// Wave 1 starts with one level 3 and one level 4 asteroid, and the two shows sit one
		// second apart on the countdown.
		Assert.Equal(new[] { 3, 4 }, game.ActiveAsteroids.Select(Level));

		// Each half second the asteroids are lined up in front of the gun, which fires to the right.
		GameObject ship = game.SpaceShip;
		Asteroid first = game.ActiveAsteroids.First.Value.GetComponent<Asteroid>();
		int mostSmall = 0;
		// At most 20 half-second steps; each time the asteroids are stopped and set 2, 3, 4… units
		// to the right of the ship, so the gun keeps hitting them.
		for (int i = 0; i < 20 && game.ActiveAsteroids.Count > 0; i++)
		{
			int k = 0;
			foreach (GameObject a in game.ActiveAsteroids)
			{
				a.transform.position = ship.transform.position + new Vector3(2f + k++, 0f, 0f);
				a.rigidbody.velocity = Vector3.zero;
			}
			output += TestKit.More("wait 0.5\nshow");
			if (i == 0)
				Assert.InRange(first.Life, 0.1f, 12f);
			mostSmall = Mathf.Max(mostSmall, game.ActiveAsteroids.Count(a => Level(a) == 4));
		}
		// The level 3 asteroid splits into four level 4 ones, which with the original level 4
		// makes five small ones at once.
		Assert.Equal(5, mostSmall);
		// 70 is 20 for the level 3 asteroid and 10 for each of the five level 4 ones.
		Assert.Equal(70, game.Score);
		Assert.Contains("HeaderCreditsLabel: 1", output);

		output = TestKit.More("wait 10\nshow");
		Assert.Contains("ResultsTitleLabel: Wave 1 complete", output);
		Assert.Contains("ResultsTimeLabel: Time bonus", output);
		Assert.Contains("ResultsMultiplierValueLabel: 1.00 x", output);
		// The credits earned are read off the results to compare with the header after Next.
		string credits = System.Text.RegularExpressions.Regex.Match(output, @"ResultsCreditsValueLabel: (\d+)").Groups[1].Value;
		Assert.NotEqual("0", credits);

		// Next keeps the totals shown as the score and credits and starts the next wave.
		string next = TestKit.More("click ResultsNextButton\nwait 1\nshow");
		// output still holds the results from before Next; game.Score takes the shown total only
		// once Next is clicked, so this check comes after it.
		Assert.Contains("ResultsTotalValueLabel: " + game.Score, output);
		Assert.Equal(2, game.Wave);
		// Wave 2 has one more level 3 asteroid than wave 1.
		Assert.Equal(new[] { 3, 3, 4 }, game.ActiveAsteroids.Select(Level));
		Assert.Contains("HeaderTimeLabel: 01:59", next);
		Assert.Contains("HeaderCreditsLabel: " + credits, next);
	}

	[Fact]
	public void APowerUpRaisesItsUpgradeForFifteenSecondsAndAnUnpickedOneGoesAfterEight()
	{
		MainGameController game = OpenGame(("MainGun", 4));
		PowerUpManager powerUps = PowerUpManager.Instance;
		// Only the first power-up prefab is kept and the generation probability is set to 1, so
		// every GeneratePowerUp call makes that power-up; the one at the ship is picked up at once
		// and the one away from it is left lying.
		SceneKit.Set(powerUps, "_powerUpPrefabs", new[] { ((GameObject[])SceneKit.Get(powerUps, "_powerUpPrefabs"))[0] });
		SceneKit.Set(powerUps, "_generationProbability", 1f);
		MainGunUpgrade gun = game.SpaceShip.GetComponent<MainGunUpgrade>();
		powerUps.GeneratePowerUp(game.SpaceShip.transform.position);
		powerUps.GeneratePowerUp(new Vector3(0f, 0f, 5f));
		string output = TestKit.More("wait 0.5\nshow");
		Assert.Contains("UpgradeLabel(Clone): Main Gun+1", output);
		Assert.Contains("CounterMainGunLabel: +1", output);
		Assert.Equal(5, gun.Level);

		// At the top level another one raises nothing but runs the step for 15 s from now.
		TestKit.More("wait 4.5");
		powerUps.GeneratePowerUp(game.SpaceShip.transform.position);
		TestKit.More("wait 2.5");
		// The unpicked power-up made at the start is still there 7.5 s in and gone by 8.5 s.
		Assert.Single(powerUps.GetActivePowerUpObjects());
		TestKit.More("wait 1");
		Assert.Empty(powerUps.GetActivePowerUpObjects());
		// At 16.5 s the level would already have dropped had the first timer still counted; at 21
		// s it is back to 4 and the counter label is gone.
		output = TestKit.More("wait 8\nshow");
		Assert.Equal(5, gun.Level);
		Assert.Contains("CounterMainGunLabel: +1", output);
		output = TestKit.More("wait 4.5\nshow");
		Assert.Equal(4, gun.Level);
		Assert.DoesNotContain("CounterMainGunLabel", output);

		// Removing every upgrade while the power-up step still runs must not throw on the next
		// frame.
		ShipUpgradeManager.Instance.UnregisterAll();
		Assert.DoesNotContain("Exception", TestKit.More("wait 0.1"));
	}

	[Fact]
	public void PauseAndEscapeOpenTheSettingsAndSelfDestructEndsTheWaveAsTimeUp()
	{
		MainGameController game = OpenGame();
		UIWidget shootStick = HUD.LeftJoyStick.GetComponent<UIWidget>();
		// Before the flip the shoot stick is anchored to the right edge; the flip toggle moves it
		// to the left.
		Assert.Equal(1f, shootStick.leftAnchor.relative);
		string output = TestKit.More(StartWave + "wait 1\nclick PauseButton\nwait 2\nshow\nclick SettingsFlipControlsToggl\nclick SettingsBackButton\nwait 1\nshow\n"
			+ "key Escape\nwait 1\nshow\nkey Escape\nwait 1\nshow\nclick CloseButton\nwait 1\nshow");
		string[] screens = output.Split("> show");
		Assert.Contains("SettingsWindow(Clone)/SettingsBackButton", screens[1]);
		Assert.DoesNotContain("HeaderTimeLabel", screens[1]);
		Assert.Equal(0f, shootStick.leftAnchor.relative);
		Assert.Contains("HeaderTimeLabel: 01:58", screens[2]);
		Assert.DoesNotContain("SettingsWindow", screens[2]);
		Assert.Contains("SettingsWindow(Clone)/SettingsBackButton", screens[3]);
		Assert.Contains("HeaderTimeLabel: 01:57", screens[4]);
		Assert.DoesNotContain("SettingsWindow", screens[4]);
		Assert.Contains("InfoTextLabel: Self-Destruct?", screens[5]);
		// While the self-destruct question is open the game runs at a thousandth of normal speed.
		Assert.Equal(0.001f, Time.timeScale);

		output = TestKit.More("click InfoOkButton\nwait 4\nshow");
		Assert.Contains("GameOverReasonLabel: Time is up!", output);
		// The self-destruct ends the game as time up and removes the ship.
		Assert.Null(game.SpaceShip);
	}

	[Fact]
	public void UpgradeLevelsArmTheShipInPlay()
	{
		MainGameController game = OpenGame(("MainGun", 2), ("Thruster", 2), ("Drone", 2), ("RocketLauncher", 1), ("Shield", 2), ("GravitonFieldGenerator", 2));
		GameObject ship = game.SpaceShip;
		Assert.Equal(3, ship.GetComponentsInChildren<GunTurret>().Length);
		// Thruster level 2 sets the drag to 1 + 2^1.75 × 0.2, about 1.673.
		Assert.Equal(1f + Mathf.Pow(2f, 1.75f) * 0.2f, ship.rigidbody.drag, 4);

		// The shoot stick fires once: the rockets leave and home; the drones keep firing on their own.
		TestKit.More(StartWave + "release ShootJoystick");
		// The asteroids are stopped 5 units from the ship at 90 degree steps around it, so the
		// rockets and drones have targets at known distances.
		int k = 0;
		foreach (GameObject a in game.ActiveAsteroids)
		{
			a.transform.position = ship.transform.position + Quaternion.Euler(0f, 90f * k++, 0f) * new Vector3(0f, 0f, 5f);
			a.rigidbody.velocity = Vector3.zero;
		}
		TestKit.More("wait 0.3");
		List<Rocket> rockets = Live<Rocket>();
		Assert.Equal(2, rockets.Count);
		Assert.All(rockets, r => Assert.Contains(r.Target, game.ActiveAsteroids));
		float[] gaps = rockets.Select(r => (r.Target.transform.position - r.transform.position).magnitude).ToArray();
		TestKit.More("wait 0.3");
		// Each rocket must either have hit and gone back to the pool or have closed in on its
		// target since the first measure.
		Assert.All(rockets, r => Assert.True(r.Pooled || (r.Target.transform.position - r.transform.position).magnitude < gaps[rockets.IndexOf(r)]));
		TestKit.More("wait 0.5");
		Assert.NotEmpty(Live<LaserBeam>());
		// Two drones stay within 2.5 units of the ship, each with a target.
		Assert.Equal(2, DroneUpgrade.Drones.Count);
		Assert.All(DroneUpgrade.Drones, d => Assert.InRange((d.transform.position - ship.transform.position).magnitude, 0f, 2.5f));
		Assert.All(DroneUpgrade.Drones, d => Assert.NotNull(d.GetComponent<Drone>().Target));

		// Held, the shield grows and drains; an asteroid in the field gets a tractor beam and bounces off the shield.
		TestKit.More("press ShieldButton\nwait 0.2");
		// At level 2 the shield shows at scale 2.
		Assert.Equal(2f, ship.transform.Find("Shield").localScale.x);
		GameObject rock = game.ActiveAsteroids.First.Value;
		// The rock starts 1.9 units ahead, moving at the ship at 4 units/s; after it meets the
		// shield its velocity points away and its life has dropped.
		rock.transform.position = ship.transform.position + new Vector3(0f, 0f, 1.9f);
		rock.rigidbody.velocity = new Vector3(0f, 0f, -4f);
		float life = rock.GetComponent<Asteroid>().Life;
		TestKit.More("wait 0.05");
		Assert.Contains(ship.GetComponentsInChildren<TractorBeam>(), b => b.Target == rock);
		TestKit.More("wait 0.2");
		Assert.True(rock.rigidbody.velocity.z > 0f);
		Assert.True(rock.GetComponent<Asteroid>().Life < life);
		Assert.True(HUD.ShieldBar.GetComponent<UISprite>().fillAmount < 1f);
		Assert.NotNull(game.SpaceShip);
	}

	[Fact]
	public void TheMainGunLevelSetsTheTurrets()
	{
		MainGunUpgrade gun = OpenGame(("MainGun", 5)).SpaceShip.GetComponent<MainGunUpgrade>();
		// Each turret as socket:beams:angle.
		var layouts = new Dictionary<int, string>
		{
			{ 0, "MiddleTurretSocket:1:0" },
			{ 1, "LeftTurretSocket:1:0 RightTurretSocket:1:0" },
			{ 2, "LeftTurretSocket:1:-10 MiddleTurretSocket:1:0 RightTurretSocket:1:10" },
			{ 3, "LeftTurretSocket:2:-10 RightTurretSocket:2:10" },
			{ 5, "LeftTurretSocket:2:-10 MiddleTurretSocket:2:0 RightTurretSocket:2:10" },
		};
		// Each level is applied through ReApplyAllUpgradeLevels and given a short wait; the turret
		// strings are sorted so their order in the hierarchy does not matter.
		foreach (KeyValuePair<int, string> layout in layouts)
		{
			UserManager.SetCurrentUpgradeLevel("MainGun", layout.Key);
			ShipUpgradeManager.Instance.ReApplyAllUpgradeLevels();
			TestKit.More("wait 0.01");
			Assert.Equal(layout.Value, string.Join(" ", gun.GetComponentsInChildren<GunTurret>()
				.Select(t => t.transform.parent.name + ":" + t.NumBeams + ":" + t.RelativeAngle).OrderBy(s => s)));
		}
	}

	[Fact]
	public void TheShieldDrainsWhileHeldRechargesOnlyWhenLetGoAndHurtsWhatItHits()
	{
		MainGameController game = OpenGame(("Shield", 2));
		ShieldButton button = HUD.ShieldButton.GetComponent<ShieldButton>();
		UISprite bar = HUD.ShieldBar.GetComponent<UISprite>();
		GameObject shield = game.SpaceShip.transform.Find("Shield").gameObject;
		// Level 2: a full charge lasts 1 + 2 * 0.5 = 2 s and refills in 7 - 2 = 5 s.
		TestKit.More("press ShieldButton\nwait 1");
		// Half the 2 s charge is used after 1 s.
		Assert.True(shield.activeSelf);
		Assert.Equal(0.5f, bar.fillAmount, 1);
		TestKit.More("wait 1.1");
		Assert.Equal(0f, bar.fillAmount);
		// Empty after 2.1 s, the shield switches off and the button goes inactive although it is
		// still held.
		Assert.False(shield.activeSelf);
		Assert.False(button.Active);
		// Pressing again while empty neither restarts the shield nor lets the bar refill, since it
		// only recharges when let go.
		TestKit.More("release ShieldButton\npress ShieldButton\nwait 1");
		Assert.False(shield.activeSelf);
		Assert.InRange(bar.fillAmount, 0f, 0.01f);
		TestKit.More("release ShieldButton\nwait 2.5");
		// Let go, the 5 s refill reaches half in 2.5 s, and the button stays inactive until the
		// bar is full.
		Assert.Equal(0.5f, bar.fillAmount, 1);
		Assert.False(button.Active);
		TestKit.More("wait 2.6");
		Assert.Equal(1f, bar.fillAmount);
		Assert.True(button.Active);

		// A 5 unit/s hit on the level 2 shield does 5 * 2 * 0.3 damage.
		GameObject rock = game.GenerateAsteroid(4);
		rock.transform.position = game.SpaceShip.transform.position + new Vector3(0f, 0f, 1.6f);
		rock.rigidbody.velocity = new Vector3(0f, 0f, -5f);
		TestKit.More("press ShieldButton\nwait 0.3");
		// A level 4 asteroid starts with 6.25 life, so the 3 damage leaves 3.25, and the shield
		// turns its velocity outward.
		Assert.Equal(6.25f - 3f, rock.GetComponent<Asteroid>().Life, 2);
		Assert.True(rock.rigidbody.velocity.z > 0f);
	}

	[Fact]
	public void WavesGrowWithTheWaveNumberAndTheTutorialMakesThemSmaller()
	{
		MainGameController game = OpenGame();
		// Asteroid units: 16 + 240 * min(wave, 10) / 19, a third before wave 2 is completed, half before wave 5.
		Assert.Equal(5, NextWaveUnits(game, 0));
		Assert.Equal(14, NextWaveUnits(game, 3));
		Assert.Equal(41, NextWaveUnits(game, 5));
		SceneKit.Set(game, "_wave", 12);
		// With the wave set to 12, min(wave, 10) is capped at 10, so 16 + 2400 / 19 gives 142 at
		// full size, five waves being completed.
		Assert.Equal(142, NextWaveUnits(game, 5));
		// The third wave group doubles an asteroid's life.
		Assert.Equal(100f, game.ActiveAsteroids.Last(a => Level(a) == 1).GetComponent<Asteroid>().Life);
	}

	/// <summary>
	/// Sets the completed waves the size cut reads, creates one more wave and sums the new
	/// asteroids' units, where level 4 counts 1, level 3 counts 4, level 2 counts 16 and level 1
	/// counts 64.
	/// </summary>
	static int NextWaveUnits(MainGameController game, int wavesCompleted)
	{
		UserManager.MaxWaveCompleted = wavesCompleted;
		List<GameObject> before = game.ActiveAsteroids.ToList();
		game.CreateNextWave();
		return game.ActiveAsteroids.Except(before).Sum(a => 1 << 2 * (4 - Level(a)));
	}

	[Fact]
	public void AsteroidsSplitInFourAndTheSmallestDropCreditsByWaveGroup()
	{
		MainGameController game = OpenGame();
		GameObject big = game.GenerateAsteroid(3);
		Vector3 at = big.transform.position = new Vector3(5f, 0f, 0f);
		big.GetComponent<Asteroid>().CauseDamage(100f);
		// Destroying the level 3 asteroid scores 20 and splits it into four level 4 pieces, 0.3 to
		// 0.4 units from where it was.
		Assert.Equal(20, game.Score);
		List<Asteroid> children = game.ActiveAsteroids.Select(a => a.GetComponent<Asteroid>()).ToList();
		Assert.Equal(4, children.Count);
		Assert.All(children, c => Assert.Equal(4, c._level));
		Assert.All(children, c => Assert.InRange((c.transform.position - at).magnitude, 0.3f, 0.4f));

		children[0].CauseDamage(100f);
		// In the first wave group a small asteroid drops one credit.
		Assert.Single(Live<Credit>());
		SceneKit.Set(game, "_wave", 26);
		children[1].CauseDamage(100f);
		// With the wave at 26 one small asteroid drops five, for six live credits, and each small
		// one adds 10 to the score.
		Assert.Equal(6, Live<Credit>().Count);
		Assert.Equal(40, game.Score);
		TestKit.More("wait 3");
		// Within 3 s the six credits are collected and saved to the player.
		Assert.Equal(6, UserManager.Credits);
	}

	[Fact]
	public void EveryFifthWaveRaisesTheCreditMultiplierOnTheResults()
	{
		MainGameController game = OpenGame();
		SceneKit.Set(game, "_wave", 5);
		// ShowScoreResults is called directly on wave 5, and the credit counter reads 2x after the
		// wait.
		game.ShowScoreResults();
		Assert.Contains("ResultsCreditUpCounter: 2x", TestKit.More("wait 4\nshow"));
	}

	[Fact]
	public void ThingsWarpToTheFarEdgeOnlyOnceTheyHaveBeenInTheField()
	{
		OpenGame();
		SceneKit.Set(PowerUpManager.Instance, "_generationProbability", 1f);
		PowerUpManager.Instance.GeneratePowerUp(new Vector3(12f, 0f, 0f));
		Transform powerUp = PowerUpManager.Instance.GetActivePowerUpObjects()[0].transform;
		TestKit.More("wait 0.1");
		// A power-up made outside the field is not warped while it has never been inside.
		Assert.Equal(new Vector3(12f, 0f, 0f), powerUp.position);
		powerUp.position = new Vector3(0f, 0f, 5f);
		TestKit.More("wait 0.01");
		// Once it has been inside, crossing the edge at (3, 0, 11) puts it on the opposite side,
		// 9.9 units from the centre along the reversed direction.
		powerUp.position = new Vector3(3f, 0f, 11f);
		TestKit.More("wait 0.01");
		Assert.InRange((powerUp.position - new Vector3(-3f, 0f, -11f).normalized * 9.9f).magnitude, 0f, 0.001f);
	}
}
