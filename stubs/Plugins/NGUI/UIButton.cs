// Stand-in for NGUI's UIButton: a click (the OnClick message) runs its onClick delegates while the button is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mIsEnabled = true;

	public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

	public void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
