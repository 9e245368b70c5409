/*
 * An Explodable that, after its explosion, spawns a power-up where it died and adds _scoreWorth to
 * the game score.
 */
using UnityEngine;

public class Enemy : Explodable
{
	protected int _scoreWorth;

	#region Overridables
	
	
	#region Events
	protected override void Die ()
	{
		base.Die ();

        PowerUpManager pm = PowerUpManager.Instance;
        pm.GeneratePowerUp(gameObject.transform.position);

		MainGameController.Instance.Score += _scoreWorth;
	}
	#endregion
	
	#endregion
}
