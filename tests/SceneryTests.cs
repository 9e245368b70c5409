/*
 * Checks menu and in-game scenery by running the game, then reading its state through Unity
 * lookups, or through SceneKit.Get for private fields. The menu test takes a snapshot of the
 * asteroids, drones, planet rotation and reflective ball. It then runs 35 seconds more with
 * TestKit.More and compares against the snapshot. The game test opens a wave through GameTests and
 * checks three things: the asteroid indicator dots, where the camera eases to, and how the trails
 * reset when the ship wraps past the edge of the field.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneryTests
{
	[Fact]
	public void TheMenuBackgroundRuns()
	{
		string device = TestKit.KnownDevice();
		// With two Drone levels unlocked and selected, two menu drones are active, and both are
		// checked after the long wait.
		UserManager.SetMaxUnlockedUpgradeLevel("Drone", 2);
		UserManager.SetCurrentUpgradeLevel("Drone", 2);
		TestKit.Play("wait 5", device);
		StartMenuAsteroidGenerator generator = Object.FindObjectOfType<StartMenuAsteroidGenerator>();
		List<GameObject> flying = (List<GameObject>)SceneKit.Get(generator, "_flyingAsteroids");
		GameObject first = flying[0];
		MenuDrone[] drones = Object.FindObjectsOfType<MenuDrone>().Where(d => d.gameObject.activeInHierarchy).ToArray();
		Vector3[] dronesAt = drones.Select(d => d.transform.position).ToArray();
		Transform planet = Object.FindObjectOfType<Spinner>().transform;
		Quaternion planetWas = planet.rotation;
		ReflectiveBall ball = Object.FindObjectOfType<ReflectiveBall>();
		// The ball is moved away from its spot so the test can show that the reflection camera
		// goes to wherever the ball is.
		ball.transform.position = new Vector3(0.1f, 0.2f, 0.3f);

		// Thrown toward the ship at 0.05 to 0.15 of the distance a second, put back once twice as far.
		TestKit.More("wait 35");
		// The same first asteroid object is still in the flying list and within 80 units of the
		// generator, so it was reused and not dropped.
		Assert.Contains(first, flying);
		Assert.InRange((first.transform.position - generator.transform.position).magnitude, 0f, 80f);
		Assert.Equal(2, drones.Length);
		for (int i = 0; i < drones.Length; i++)
			Assert.InRange((drones[i].transform.position - dronesAt[i]).magnitude, 0.001f, 0.3f);
		// The planet's rotation differs by 175 degrees from the snapshot, compared to zero decimal
		// places.
		Assert.Equal(175f, Quaternion.Angle(planetWas, planet.rotation), 0);
		RenderTexture cube = (RenderTexture)ball.renderer.sharedMaterial.GetTexture("_Cube");
		Assert.True(cube.isCubemap);
		Assert.Equal(ball.transform.position, GameObject.Find("sphereReflectionCamera").transform.position);
		// Every TimeTrail component matches exactly one object named Trail, so no trail objects
		// are left over.
		Assert.Equal(Object.FindObjectsOfType<TimeTrail>().Length, Host.AllObjects().Count(go => go.name == "Trail"));
	}

	[Fact]
	public void DotsPointAtTheAsteroidsTheCameraFollowsTheShipAndWarpingClearsItsTrails()
	{
		MainGameController game = GameTests.OpenGame();
		TestKit.More(GameTests.StartWave + "wait 0.5");
		GameObject ship = game.SpaceShip;
		Transform circle = ship.transform.Find("AsteroidIndicator/Circle");
		var dots = (Dictionary<Asteroid, GameObject>)SceneKit.Get(ship.GetComponentInChildren<AsteroidLocationIndicator>(), "_dots");
		Asteroid big = game.ActiveAsteroids.First.Value.GetComponent<Asteroid>();
		// After the first active asteroid takes 100 damage and one short frame passes, the dot
		// dictionary holds exactly five entries, one for each active asteroid.
		big.CauseDamage(100f);
		TestKit.More("wait 0.01");
		Assert.Equal(5, dots.Count);
		Assert.All(game.ActiveAsteroids, a =>
		{
			Transform dot = dots[a.GetComponent<Asteroid>()].transform;
			// Each dot sits 1.34 units from the circle centre, in the direction of its asteroid.
			// For example, an asteroid straight ahead along +z puts its dot at circle + (0, 0,
			// 1.34).
			Assert.InRange((1.34f * (a.transform.position - circle.position).normalized - (dot.position - circle.position)).magnitude, 0f, 0.001f);
			// A dot's scale shrinks by 0.2 for each asteroid level: level 0 gives 1, level 2 gives
			// 0.6.
			Assert.Equal(1f - 0.2f * a.GetComponent<Asteroid>()._level, dot.localScale.x, 4);
		});

		// The camera eases to look at 0.6 of the ship's offset (sideways also times height / width).
		ship.transform.position = new Vector3(3f, 0f, 8f);
		ship.rigidbody.velocity = Vector3.zero;
		TestKit.More("wait 2");
		Transform cam = Camera.main.transform;
		// Follows the camera's forward ray down to the y = 0 plane to find the ground point it
		// looks at.
		Vector3 lookAt = cam.position - cam.forward * (cam.position.y / cam.forward.y);
		// For a ship at (3, 0, 8) on a 1280 by 720 screen: x = 3 * 0.6 * 720 / 1280 = 1.0125 and z
		// = 8 * 0.6 = 4.8.
		Assert.InRange((lookAt - new Vector3(3f * 0.6f * 720 / 1280, 0f, 8f * 0.6f)).magnitude, 0f, 0.01f);

		TrailRenderer trail = ship.GetComponentInChildren<TrailRenderer>();
		var points = (ICollection<TimeTrail.Point>)SceneKit.Get(ship.GetComponentInChildren<TimeTrail>(), "points");
		ship.rigidbody.velocity = new Vector3(0f, 0f, 3f);
		// Moving at +3 on z, the ship wraps to the far side. The loop steps frames until z goes
		// negative, for at most 30 steps.
		for (int i = 0; i < 30 && ship.transform.position.z > 0f; i++)
			TestKit.More("wait 0.01");
		Assert.True(ship.transform.position.z < -9f);
		// Right after the wrap, the TrailRenderer time is -1 and TimeTrail's points are empty.
		// Five frames later the trail time is back at 2.
		Assert.Equal(-1f, trail.time);
		Assert.Empty(points);
		TestKit.More("wait 0.01\nwait 0.01\nwait 0.01\nwait 0.01\nwait 0.01");
		Assert.Equal(2f, trail.time);
	}
}
