/*
 * A pooled pickup that homes in on the ship. It accelerates at 12 units/s² toward it, its speed
 * fades by drag, and it always faces the camera. Touching the ship adds one credit and returns it
 * to the "Credit" pool. If the ship is gone, it returns itself.
 */
using UnityEngine;

public class Credit : Poolable
{
    const float _drag = 0.3f;
	const float _acceleration = 12f;

	public Vector3 Velocity { get; set; }
	
	GameObject SpaceShipGo {get { return MainGameController.Instance.SpaceShip; } }

	TrailRenderer _trailRenderer;

	public override void Init()
	{
		base.Init();
		_trailRenderer = this.GetComponent<TrailRenderer>();
		
       _trailRenderer.time = 0.5f;
	}
	
	void Update()
	{
		if(SpaceShipGo != null)
		{
			Vector3 towardsShip = (SpaceShipGo.transform.position - this.transform.position).normalized;
			Velocity += _acceleration * towardsShip * Time.deltaTime;
		}
		else
		{
			ReturnToPool();
		}
		
		// Raising 0.3 to the power of deltaTime makes the fade independent of frame rate: after
		// one second 30% of the speed is left, however many frames passed.
		Velocity *= Mathf.Pow(_drag, Time.deltaTime); 
		
		this.transform.position += Velocity * Time.deltaTime;

		this.transform.LookAt(Camera.main.transform.position, Camera.main.transform.up);
	}

	void OnTriggerEnter(Collider other)
	{
		SpaceShip ship = other.gameObject.GetComponent<SpaceShip>();
		if(ship != null)
		{
			_trailRenderer.time = -1f;
			MainGameController.Instance.Credits++;
			Pool.Return(gameObject, "Credit");
		}
	}

}
