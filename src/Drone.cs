/*
 * A Trailed helper that stays near the ship, keeps apart from the other drones, and fires its
 * single-beam GunTurret at the asteroid nearest the ship within laser range. Update retargets
 * every 0.5 s and fires along a lead on the target's motion. FixedUpdate applies the follow and
 * separation pushes, then projects the drone back onto the play field's plane. When the ship is
 * missing or inactive, the drone returns itself to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Parse;

public class Drone : Trailed
{
	const float _retargetingTime = 0.5f;
	const float _accelerationConst = 5f; 
	const float _maxSpeed = 4f;
	const float _minDistFromShip = 0.5f;
	const float _maxDistFromShip = 2.0f;
	
	float _retargetingTimer = 0f;
	GunTurret _turret;

	public GameObject Target { get; private set; }

	GameObject ShipGo { get { return MainGameController.Instance.SpaceShip; } }
	
	public override void Init()
	{
		base.Init();
		_turret = this.gameObject.GetComponent<GunTurret>();
		_turret.NumBeams = 1;
	}
	
	protected override void Update ()
	{
		base.Update();
		_retargetingTimer -= Time.deltaTime;
		if(_retargetingTimer <= 0f )
		{
			TargetClosest();
		}
		
		// The target may have gone back to the pool since the last retarget; in that case the
		// drone holds fire.
		if(Target != null && !Target.GetComponent<Poolable>().Pooled)
		{
			transform.LookAt(ProjectTarget());
			Vector3 direction = transform.forward;
			// The turret takes the aim as a 2D vector built from the forward direction's x and z.
			_turret.Fire(new Vector2(direction.x, direction.z), 1);
		}
	}
	
	void FixedUpdate()
	{
		FollowShip ();
		EvadeDrones();
		
		// keep on plane
		Vector3 localPosition = MainGameController.Instance.PlayField.transform.InverseTransformPoint(this.gameObject.rigidbody.position);
		localPosition.y = 0;
		this.gameObject.rigidbody.MovePosition(MainGameController.Instance.PlayField.transform.TransformPoint(localPosition));
	}
	
	void EvadeDrones ()
	{
		foreach(GameObject neighborDrone in DroneUpgrade.Drones)
        {
			if(neighborDrone != null && neighborDrone != this.gameObject)
			{
				float distance = (neighborDrone.transform.position - transform.position).magnitude;
				// The distance > 0 check avoids dividing by zero when two drones overlap exactly.
				if(distance < _minDistFromShip && distance > 0)
				{
					Vector3 direction = (neighborDrone.transform.position - transform.position) / distance;
					rigidbody.AddForce(-direction * _accelerationConst, ForceMode.VelocityChange);
				}
			}
        }
	}
	
	void FollowShip()
	{
		if(ShipGo == null || !ShipGo.activeSelf)
		{
			ReturnToPool();
			return;
		}
		float distance = (ShipGo.transform.position - transform.position).magnitude;
		Vector3 direction = (ShipGo.transform.position - transform.position) / distance;
		// Distance bands: beyond 2 the drone is pulled in, under 0.5 it is pushed out, and in
		// between no force is applied. For example, at distance 3 the velocity changes by 5 toward
		// the ship every physics step, whatever the mass.
		if(distance > _maxDistFromShip)
		{
			rigidbody.AddForce(direction * _accelerationConst, ForceMode.VelocityChange);
		}
		else if(distance < _minDistFromShip && distance > 0)
		{
			rigidbody.AddForce(-direction * _accelerationConst, ForceMode.VelocityChange);
		}
	}
	
	Vector3 ProjectTarget()
	{
		// One-step lead: travel time is distance / LaserBeam.Speed, and the aim is the target's
		// position plus its velocity times that time.
		float projectedTime = (Target.transform.position - transform.position).magnitude / LaserBeam.Speed; 
		return Target.transform.position + Target.rigidbody.velocity * projectedTime;
	}
	
	void TargetClosest()
	{
		// Returns without resetting the timer, so the search is tried again next frame.
		if(ShipGo == null || MainGameController.Instance == null)
		{
			return;
		}
		_retargetingTimer = _retargetingTime;
		
		LinkedList<GameObject> activeAsteroids = MainGameController.Instance.ActiveAsteroids;
		
		GameObject newTarget = null;
		float minDistance = Mathf.Infinity;
		// use square distance
		foreach( GameObject asteroidGo in activeAsteroids)
		{
			// Squared distances skip the square root; the range is squared to match. Distances are
			// measured from the ship, not from the drone.
			float distance = (asteroidGo.transform.position - ShipGo.transform.position).sqrMagnitude;
			if(distance < minDistance && distance < LaserBeam.Range * LaserBeam.Range)
			{
				newTarget = asteroidGo;
				minDistance = distance;
			}
		}
		
		Target = newTarget;
	}
}
