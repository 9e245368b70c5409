/*
 * Drives the player ship, turning 2D input into force and facing on the playfield, firing both
 * weapon components, and handling enemy hits and power-up pickups. Init and ActivateAndInitialize
 * reset its state, and Start caches the weapon components that Fire depends on. Update counts
 * invincibility down and flickers the renderers, and OnTriggerEnter relies on that countdown. Die
 * ends the game, while JustExplode only explodes and deactivates.
 */
using UnityEngine;

public class SpaceShip : Trailed {
	
	#region member variables
	
	Vector3 _direction;
	Vector3 _acceleration;
	float _thrustForce;
	MainGunUpgrade _laserCannon;
	RocketLauncherUpgrade _rocketLauncher;
	int _lifePoints;
	/// <summary>
	/// Holds the layer index from NameToLayer, which is compared with the layer of the object that
	/// was hit.
	/// </summary>
	int _enemyLayerMask;
	
	[SerializeField] GameObject _powerUpGlowPrefab;
	  
	#endregion
	
	#region properties
	
	public float InvincibilityTime { get; set; }
	
	#endregion
	
	#region overrides
	
	public override void Init() {
		base.Init();
		ActivateAndInitialize();
		_explosionScale = 10f;
		_enemyLayerMask = LayerMask.NameToLayer("Enemy");
	}
	
	public override void Start() {
		base.Start();
		_laserCannon = GetComponent<MainGunUpgrade>();
		_rocketLauncher = GetComponent<RocketLauncherUpgrade>();
	}

	#endregion
	
	#region public methods
	
	public Vector2 Direction {
		get { return new Vector2(_direction.x, _direction.z); }
	}
	
	/// <summary>
	/// A zero input clears acceleration but keeps the last facing, so the ship coasts without
	/// turning.
	/// </summary>
	public void Thrust(Vector2 direction) {
		_acceleration = new Vector3(direction.x, 0f, direction.y);
		if (direction.sqrMagnitude > 0f) {
			_direction = _acceleration.normalized;
		}
	}
	
	/// <summary>
	/// Turns the facing about the world Y axis at steerAmt degrees per second.
	/// </summary>
	public void Steer(float steerAmt) {
		_direction = Quaternion.AngleAxis(steerAmt * Time.deltaTime, Vector3.up) * _direction;
	}
	
	public void Fire(Vector2 direction) {
		_laserCannon.Fire(direction);
		_rocketLauncher.Fire();
	}
	
	public void Fire() {
		Fire(new Vector2(_direction.x, _direction.z));
	}

	#endregion
	
	#region Monobehaviour calls
	
	void FixedUpdate() {
		// Faces a point one unit ahead along _direction in the parent's space, so the ship needs a
		// parent transform.
		gameObject.transform.LookAt(gameObject.transform.parent.TransformPoint(gameObject.transform.localPosition + _direction));
		gameObject.rigidbody.AddForce(_acceleration * _thrustForce * Time.fixedDeltaTime);
		
		// Keep on the playfield.
		Vector3 position = MainGameController.Instance.PlayField.transform.InverseTransformPoint(gameObject.rigidbody.position);
		position.y = 0;
		gameObject.rigidbody.MovePosition(MainGameController.Instance.PlayField.transform.TransformPoint(position));
	}
	
	protected override void Update() {
		base.Update();
		if (InvincibilityTime > 0) {
			InvincibilityTime -= Time.deltaTime;
			InvincibilityTime = Mathf.Max(0, InvincibilityTime);
			
			// Flicker render
			Renderer[] renderers = gameObject.GetComponentsInChildren< Renderer >();
			// Uses tenths of a second: at 2.35 the value is 3, which is odd, so the ship is
			// hidden. At 0 the value is even, so the ship is shown again.
			bool show = ((int)((InvincibilityTime - (int)InvincibilityTime) * 10) % 2 == 0);
			foreach (Renderer r in renderers) {
				r.enabled = show;
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		UpgradePowerUp powerUp = other.gameObject.GetComponent< UpgradePowerUp >();
		// The exact zero test works because Update clamps the countdown to 0. Enemy contact during
		// invincibility falls through to the power-up check.
		if (other.gameObject.layer == _enemyLayerMask && InvincibilityTime == 0) {
			_lifePoints--;
			HUD.Header.GetComponent<HeaderViewMediator>().Life = _lifePoints;
			HUD.BlinkRed();
			// Lives start at 1, so the first hit without invincibility is fatal.
			if (_lifePoints == 0) {
				Die();
			} else {
				SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.FarThunder, 1f);
				other.attachedRigidbody.GetComponent< Shootable >().CauseDamage(99999);
				InvincibilityTime = 3f;
			}
		} else if (powerUp != null) {
			ShipUpgradeManager.Instance.PowerUpUpgrade(powerUp, 10);
			GameObject glowObject = Pool.Get(_powerUpGlowPrefab, "UpgradeGlow");
			PowerUpGlow powerUpGlow = glowObject.GetComponent< PowerUpGlow >();
			powerUpGlow.SetColor(powerUp.Color);
			glowObject.transform.parent = transform;
			glowObject.transform.localPosition = Vector3.zero;
			powerUp.ReturnToPool();
		}
	}
	
	#endregion
	
	#region lifecycle methods
	
	/// <summary>
	/// Explodes without calling GameOver, unlike Die.
	/// </summary>
	public void JustExplode() {
		base.Die();
		Deactivate();
	}
	
	protected override void Die() {
		base.Die();
		MainGameController.Instance.GameOver(false);
		Deactivate();
	}
	
	public void ActivateAndInitialize() {
		base.Init();
		_lifePoints = 1;
		HUD.Header.GetComponent<HeaderViewMediator>().Life = 0;
		gameObject.SetActive(true);
		_direction = Vector3.right;
		_acceleration = Vector3.zero;
		_thrustForce = 20;
		rigidbody.mass = 0.1f;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}

	public void Deactivate() {
		gameObject.SetActive(false);
	}	
	
	#endregion
}
