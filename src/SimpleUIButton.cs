using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fires onTouchDown and onTouchUp from NGUI press events.
/// </summary>
public class SimpleUIButton : MonoBehaviour {
	/// <summary>
	/// Event delegates called when the collider is pressed.
	/// </summary>
	public List<EventDelegate> onTouchDown = new List<EventDelegate>();
	/// <summary>
	/// Event delegates called when the collider is let go.
	/// </summary>
	public List<EventDelegate> onTouchUp = new List<EventDelegate>();
	
	/// <summary>
	/// Whether the script's behavior is enabled.
	/// </summary>
	public virtual bool Active { get; set; }
	/// <summary>
	/// Whether the collider is being currently pressed.
	/// </summary>
	public bool Pressed { get; private set; }
	
	protected virtual void Awake () {
		Active = true;
	}
	
	public virtual void OnPress (bool down)
	{
		// Pressed is tracked even while inactive; only the delegates are held back.
		if (down) {
			Pressed = true;
			
			if (Active) {
				EventDelegate.Execute(onTouchDown);
			}
		} else {
			Pressed = false;
			
			if (Active) {
				EventDelegate.Execute(onTouchUp);
			}
		}
	}
}
