/*
 * Creates the start menu's scenery and wires it to its scripts. The four drones go, with the Drone
 * upgrade asset, to DroneUpgradeMenuVersion on the ship. The three asteroid prefabs and the ship
 * go to a generator placed 40 units along z.
 */
using UnityEngine;
using static SceneKit;

/// <summary>
/// The menu's scenery: the rolling ship with a reflective cockpit and the drones its
/// DroneUpgradeMenuVersion shows by the player's drone level, a spinning planet, and asteroids
/// thrown past the ship.
/// </summary>
public static class MenuBackground
{
	public static void Build()
	{
		Add<ShipUpgradeManager>(Go("ShipUpgradeManager"));

		GameObject ship = Go("MenuShip");
		Add<Roller>(Go("Hull", ship), "rollSpeed", 20f);
		GameObject cockpit = Go("Cockpit", ship);
		Add<MeshRenderer>(cockpit).sharedMaterial = new Material(Shader.Find("Reflective/Diffuse"));
		Add<ReflectiveBall>(cockpit);
		GameObject[] drones = new GameObject[4];
		for (int i = 0; i < drones.Length; i++)
		{
			drones[i] = Go("MenuDrone" + (i + 1), ship);
			// Quaternion.Euler turns the offset round the y axis in 90° steps. So i = 1 gives (0,
			// 0.2, -0.6) and i = 2 gives (-0.6, 0.2, 0).
			drones[i].transform.localPosition = Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(0.6f, 0.2f, 0f);
			Add<MenuDrone>(drones[i]);
			Add<TimeTrail>(drones[i], "minVertexDistance", 0.01f, "lifeTime", 0.5f, "sizes", new[] { 0.02f, 0f });
		}
		Add<DroneUpgradeMenuVersion>(ship, "_upgrade", Asset<Upgrade>("Upgrades/Drone"), "_drones", drones);

		GameObject planet = Go("Planet");
		planet.transform.position = new Vector3(-8f, -3f, 20f);
		Add<Spinner>(planet, "_spinSpeed", 5f);

		GameObject[] asteroids = new GameObject[3];
		for (int i = 0; i < asteroids.Length; i++)
		{
			asteroids[i] = Prefab("MenuAsteroid" + i);
			Add<Rigidbody>(asteroids[i], "useGravity", false);
			Add<SphereCollider>(asteroids[i]);
			// MenuAsteroid0 to 2 get levels 0 to 2. Unlike the game's asteroids, their collider is
			// on the root and they get no explosionTemplate.
			Add<Asteroid>(asteroids[i], "_level", i);
			Add<MeshRenderer>(Go("Rock", asteroids[i]));
		}
		GameObject generator = Go("StartMenuAsteroidGenerator");
		generator.transform.position = new Vector3(0f, 0f, 40f);
		Add<StartMenuAsteroidGenerator>(generator, "_asteroidPrefabs", asteroids, "_ship", ship, "_generationRadius", 6f);
	}
}
