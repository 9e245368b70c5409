/*
 * Scales the ship's thrust and Rigidbody drag with Level. Thrust is multiplied by 1 +
 * 0.23·Level^1.75, and drag becomes 1 + 0.2·Level^1.75. For example, level 2 gives about 1.77
 * times the thrust and a drag of about 1.67.
 */
using UnityEngine;

public class ThrusterUpgrade : ShipUpgrade
{
	SpaceShip _spaceShip = null;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start ()
	{
		base.Start();
		
		_spaceShip = gameObject.GetComponent<SpaceShip>();
		
		ApplyLevel();
	}
	
	public void Thrust(Vector2 direction)
	{
		if (_spaceShip != null)
		{
			_spaceShip.Thrust(direction * (1 + Mathf.Pow( Level, 1.75f ) * 0.23f));
		}
	}
	
	protected override void ApplyLevel()
	{
		// upgrade thruster
		
		rigidbody.drag = 1 + Mathf.Pow( Level, 1.75f )* 0.2f;
	}
}
