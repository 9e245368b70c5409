/*
 * A Shootable that, on death, takes an explosion from a pool, places it at this object and scales
 * it by _explosionScale. With no explosionTemplate set, dying shows nothing.
 */
using UnityEngine;

public class Explodable : Shootable
{
	public GameObject explosionTemplate;
	protected float _explosionScale = 1.0f;

	#region Events
	protected override void Die ()
	{
		if(explosionTemplate != null) 
		{
			// Naming the pool by template instance id keeps explosions from different templates in
			// separate pools; the name is also stored on the explosion. Multiplier example: scale
			// 20 gives 2.
			string poolName = "Explosion" + explosionTemplate.GetInstanceID ().ToString ();
			GameObject explosion = Pool.Get (explosionTemplate, poolName);
			explosion.transform.position = transform.position;
			explosion.transform.localScale = Vector3.one * _explosionScale;
			HTExplosion expl = explosion.GetComponent<HTExplosion>();
			expl._poolName = poolName;
			expl.multiplier = _explosionScale * 0.1f;
		}
	}
	#endregion
}
