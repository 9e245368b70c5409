using UnityEngine;

/// <summary>
/// Wraps an object to the opposite side of the play field once it leaves it.
/// </summary>
public class Warpable : Poolable
{
	private PlayField _playField;
	
	// ReSharper disable once InconsistentNaming
	protected bool _autoEnableWarp;
	
	/// <summary>
	/// This flag is true if the object should be warped to the opposite side as soon as it leaves the playField.
	/// With _autoEnableWarp it is set whenever the object is inside the playField.
	/// </summary>
	public bool DoWarp { get; set; }
	
	/// <summary>
	/// Resets the warp flags.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		DoWarp = false;
		_autoEnableWarp = true;
	}

	// Use this for initialization
	public virtual void Start ()
	{
		_playField = MainGameController.Instance.PlayField.GetComponent<PlayField> ();
	}

	// Update is called once per frame
	protected virtual void Update ()
	{
		// Warping is armed only after the object has been inside the field, so objects spawned
		// outside can fly in without being teleported.
		bool isInField = _playField.IsInField (gameObject.transform.position);
		if (isInField) {
			if (_autoEnableWarp) {
				DoWarp = true;
			}
		} else if(DoWarp) {
			PerformWarp();
		}

	}
	
	protected virtual void PerformWarp() {
		gameObject.transform.position = _playField.WarpPosition(gameObject.transform.position);
	}
}
