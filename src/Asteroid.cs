/*
 * An Enemy whose size level sets its physics, health and rewards. When destroyed it splits into
 * four asteroids one level smaller, until level 4, where it drops a credit instead. Init derives
 * everything from scale = 2^level. For example, level 0 gives mass 1, life 100, explosion scale 20
 * and score 50. Level 2 gives scale 4, mass 1/16, life 25, explosion 5 and score 30. FixedUpdate
 * pins the local y to 0 to keep it on the play plane.
 */
using UnityEngine;

public class Asteroid : Enemy
{
    public int _level;

    // Use this for initialization
    public override void Init ()
    {
        base.Init();

        this.rigidbody.drag = 0;
        this.rigidbody.angularDrag = 0;
        float scale = Mathf.Pow(2, _level);
        this.gameObject.rigidbody.mass = 1 / (scale * scale);
        _life = 100.0f / scale;
        _explosionScale = 20.0f / scale;
        _scoreWorth = (5-_level) * 10;
    }

    // Use this for initialization
    public override void Start ()
    {
        base.Start();
    }

    void FixedUpdate()
    {
        Vector3 pos = this.transform.localPosition;
        pos.y = 0;
        this.transform.localPosition = pos;
    }

    protected override void Die ()
    {
        base.Die ();
        SpawnChildren ();

		// Order matters: the base Die (explosion, power-up, score) and the child spawning both use
		// this asteroid's position and velocity before it is deactivated and returned to its pool.
		MainGameController.Instance.DeactivateAsteroid (this.gameObject);
		Pool.Return (this.gameObject, _poolName);
    }

    private void SpawnChildren()
    {
        Vector3[] initDirs = new Vector3[4];
        initDirs [0] = new Vector3 (2, 0, 2);
        initDirs [1] = new Vector3 (-2, 0, 2);
        initDirs [2] = new Vector3 (2, 0, -2);
        initDirs [3] = new Vector3 (-2, 0, -2);

        // A random turn around the up axis, shared by all four children, rotates the diagonal
        // split pattern so every break looks different.
        Quaternion rotationOffset = Quaternion.AngleAxis(Random.value * 360, Vector3.up);

        if (_level < 4) {
    		for (int i = 0; i < 4; i++) {
                GameObject newAsteroid = MainGameController.Instance.GenerateAsteroid (_level + 1);
                Asteroid asteroidComponent = newAsteroid.GetComponent<Asteroid>();
                
                asteroidComponent.DoWarp = true;
    			newAsteroid.rigidbody.velocity = rigidbody.velocity;

                // apply rotation offset
                initDirs[i] = rotationOffset * initDirs[i];

                // A child gets the parent velocity plus half its rotated offset, and it starts at
                // offset / 2^level. For example, at level 1 each child starts √8/2 ≈ 1.41 units
                // from the parent.
                newAsteroid.rigidbody.velocity += initDirs[i] * 0.5f;

                newAsteroid.transform.position = 
                    transform.position +
                    initDirs[i] / Mathf.Pow(2, _level);
    		}
        }
        else
        {
            // spawn credits instead
            MainGameController.Instance.GenerateCredit(transform.position);
        }
	}
}
