/*
 * Builds the main game's prefabs in code and holds them in public fields. Build makes one
 * GamePrefabs, fills Upgrades from MenuScene.Upgrades(), then creates each prefab after the
 * prefabs it receives as field values, so the ship comes last. Body, Socket, Trail, Mat and Look
 * are the shared building steps.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The "MainGame" prefabs: the ship with every upgrade, asteroids of levels 0-4 (layer "Enemy", collider
/// on a "Rock" child), credit, laser, rocket, drone, a power-up per upgrade, and the small pooled effects.
/// </summary>
public class GamePrefabs
{
	public GameObject Ship, Credit, Laser, Rocket, Drone, Camera, Explosion, Glow, Dot, UpgradeLabel;
	/// <summary>
	/// Indexed [level][variant], with five levels of two variants each, so Asteroids[4][1] is the
	/// smallest rock.
	/// </summary>
	public GameObject[][] Asteroids = new GameObject[5][];
	public GameObject[] PowerUps;
	/// <summary>
	/// Keyed by _identifier. A duplicate identifier keeps the last upgrade, and looking up a name
	/// that no upgrade has throws KeyNotFoundException.
	/// </summary>
	public readonly Dictionary<string, Upgrade> Upgrades = new Dictionary<string, Upgrade>();

	/// <summary>
	/// Read when Build constructs the instance. NameToLayer gives -1 for a layer the project does
	/// not define.
	/// </summary>
	int _enemy = LayerMask.NameToLayer("Enemy"), _friend = LayerMask.NameToLayer("Friend");

	public static GamePrefabs Build()
	{
		GamePrefabs p = new GamePrefabs();
		foreach (Upgrade u in MenuScene.Upgrades())
			p.Upgrades[u._identifier] = u;

		// Explosion, Glow, Dot and Laser come first because later prefabs receive their current
		// values. Building a user of one of them before it would hand that user null.
		p.Explosion = Prefab("Explosion");
		Add<HTExplosion>(p.Explosion);
		p.Glow = Prefab("UpgradeGlow");
		Add<PowerUpGlow>(p.Glow);
		p.Dot = Prefab("IndicatorDot");
		Add<Poolable>(p.Dot);
		Look(p.Dot);
		p.UpgradeLabel = Prefab("UpgradeLabel");
		Add<UILabel>(p.UpgradeLabel);

		p.Camera = Prefab("RegularCamera");
		p.Camera.tag = "MainCamera";
		Add<Camera>(p.Camera, "fieldOfView", 30f);
		Add<AudioListener>(p.Camera);
		Add<FollowShipCameraController>(p.Camera);

		// A long beam: the box counts as the sphere around it, so a beam moving 0.7 a frame still meets the smallest rock.
		p.Laser = p.Body("LaserBeam", p._friend);
		Add<BoxCollider>(p.Laser, "isTrigger", true, "size", new Vector3(0.1f, 0.1f, 0.8f));
		Add<LaserBeam>(p.Laser);
		Look(p.Laser);

		p.Rocket = p.Body("Rocket", p._friend);
		Add<BoxCollider>(p.Rocket, "isTrigger", true, "size", new Vector3(0.1f, 0.1f, 0.4f));
		Add<Rocket>(p.Rocket, "explosionTemplate", p.Explosion, "_trails", new[] { Trail(p.Rocket) });
		Look(p.Rocket);

		p.Drone = p.Body("Drone", p._friend);
		Add<GunTurret>(p.Drone, "_laserPrefab", p.Laser);
		Add<Drone>(p.Drone, "explosionTemplate", p.Explosion, "_trails", new[] { Trail(p.Drone) });
		Look(p.Drone);

		p.Credit = Prefab("Credit");
		Add<SphereCollider>(p.Credit, "isTrigger", true, "radius", 0.2f);
		Add<TrailRenderer>(p.Credit);
		Add<Credit>(p.Credit);
		Look(p.Credit);

		Material rock = Mat("Rock");
		for (int level = 0; level < 5; level++)
		{
			p.Asteroids[level] = new GameObject[2];
			for (int v = 0; v < 2; v++)
			{
				// Adding the char appends it, so level 2 with v 1 gives "Asteroid2b".
				GameObject a = p.Body("Asteroid" + level + "ab"[v], p._enemy);
				Add<Asteroid>(a, "_level", level, "explosionTemplate", p.Explosion);
				// The collider goes on the Rock child, which scales it and makes it a child
				// collider of the root's Rigidbody.
				GameObject child = Go("Rock", a);
				// Each level halves the size. Variant a starts at 4 and b at 3.5, so level 3 b
				// gets 3.5 / 8 = 0.4375, and its collider radius of 0.5 becomes about 0.22
				// relative to the root.
				child.transform.localScale = Vector3.one * (v == 0 ? 4f : 3.5f) / (1 << level);
				Add<SphereCollider>(child, "radius", 0.5f);
				Look(child, rock);
				p.Asteroids[level][v] = a;
			}
		}

		p.PowerUps = new GameObject[MenuScene.UpgradeNames.Length];
		for (int i = 0; i < p.PowerUps.Length; i++)
		{
			// Layer 0 keeps power-ups off Friend and Enemy. PowerUps[i] matches UpgradeNames[i],
			// and each name must also be an upgrade identifier for the lookup below.
			GameObject pu = p.PowerUps[i] = p.Body("PowerUp" + MenuScene.UpgradeNames[i], 0);
			Add<SphereCollider>(pu, "isTrigger", true, "radius", 0.4f);
			Add<UpgradePowerUp>(pu, "_upgrade", p.Upgrades[MenuScene.UpgradeNames[i]], "_billboard", Look(Go("Billboard", pu)).gameObject);
		}

		p.Ship = p.BuildShip();
		return p;
	}

	/// <summary>
	/// The ship: a trigger sphere (asteroids, credits and power-ups report to it), a renderer whose material
	/// the shield swaps, and every upgrade with the sockets and effect objects it drives.
	/// </summary>
	GameObject BuildShip()
	{
		GameObject ship = Body("SpaceShip", _friend);
		Add<SphereCollider>(ship, "isTrigger", true, "radius", 0.3f);
		// The same material instance is both the ship's starting look and ShieldUpgrade's
		// no-shield material.
		Material noShield = Mat("ShipNoShield");
		Look(ship, noShield);
		GameObject exhaust = Go("Exhaust", ship);
		// The exhaust sits 0.3 back along local z and carries both the ship's trail and its
		// TimeTrail.
		exhaust.transform.localPosition = new Vector3(0f, 0f, -0.3f);
		Add<SpaceShip>(ship, "explosionTemplate", Explosion, "_powerUpGlowPrefab", Glow, "_trails", new[] { Trail(exhaust) },
			"_timeTrails", new[] { Add<TimeTrail>(exhaust, "lifeTime", 0.5f, "sizes", new[] { 0.1f, 0f }) });

		GameObject[] turrets = new GameObject[2];
		for (int i = 0; i < turrets.Length; i++)
		{
			// Turret prefabs are separate objects, not children of the ship. MainGunUpgrade gets
			// them together with the three sockets below.
			turrets[i] = Prefab("Turret" + (i + 1));
			Add<GunTurret>(turrets[i], "_laserPrefab", Laser);
			Look(turrets[i]);
		}
		Add<MainGunUpgrade>(ship, "_upgrade", Upgrades["MainGun"], "_turretPrefabs", turrets,
			"_leftTurretSocket", Socket(ship, "LeftTurretSocket", -0.2f, 0f),
			"_rightTurretSocket", Socket(ship, "RightTurretSocket", 0.2f, 0f),
			"_middleTurretSocket", Socket(ship, "MiddleTurretSocket", 0f, 0.3f));
		Add<ThrusterUpgrade>(ship, "_upgrade", Upgrades["Thruster"]);
		Add<DroneUpgrade>(ship, "_upgrade", Upgrades["Drone"], "_dronePrefab", Drone);

		GameObject[] sockets = new GameObject[4];
		for (int i = 0; i < sockets.Length; i++)
			Look((sockets[i] = Socket(ship, "RocketSocket" + i, i % 2 == 0 ? -0.3f : 0.3f, -0.1f * (i / 2))));
		Add<RocketLauncherUpgrade>(ship, "_upgrade", Upgrades["RocketLauncher"], "_rocketPrefab", Rocket, "_rocketSockets", sockets);

		GameObject shield = Go("Shield", ship, false);
		shield.transform.localScale = Vector3.zero;
		Add<SphereCollider>(shield, "radius", 0.5f);
		Look(shield);
		Add<ShieldUpgrade>(ship, "_upgrade", Upgrades["Shield"], "_spaceShipShieldMat", Mat("ShipShield"), "_spaceShipNoShieldMat", noShield,
			"_shieldGlow", Look(Go("ShieldGlow", ship)).gameObject, "_shieldGO", shield);

		GameObject emitter = Go("GravitonEmitter", ship);
		Add<GravitonFieldGeneratorUpgrade>(ship, "_upgrade", Upgrades["GravitonFieldGenerator"], "_emitterGo", emitter,
			"_glowGo", Look(Go("GravitonGlow", emitter)).gameObject, "_tractorBeamMaterial", Mat("TractorBeam"));

		GameObject indicator = Go("AsteroidIndicator", ship);
		Add<AsteroidLocationIndicator>(indicator, "_dotPrefab", Dot, "_circle", Go("Circle", indicator));
		return ship;
	}

	/// <summary>A prefab on a layer with a rigidbody that floats on the play plane.</summary>
	GameObject Body(string name, int layer)
	{
		GameObject go = Prefab(name);
		go.layer = layer;
		Add<Rigidbody>(go, "useGravity", false);
		return go;
	}

	static GameObject Socket(GameObject ship, string name, float x, float z)
	{
		GameObject go = Go(name, ship);
		go.transform.localPosition = new Vector3(x, 0f, z);
		return go;
	}

	static TrailRenderer Trail(GameObject go)
	{
		return Add<TrailRenderer>(go, "time", 2f);
	}

	public static Material Mat(string name)
	{
		// Each call makes a new material, so objects that Look gives no material never share one.
		Material m = new Material(Shader.Find("Diffuse"));
		m.name = name;
		return m;
	}

	public static MeshRenderer Look(GameObject go, Material m = null)
	{
		MeshRenderer r = Add<MeshRenderer>(go);
		r.sharedMaterial = m ?? Mat(go.name);
		return r;
	}
}
