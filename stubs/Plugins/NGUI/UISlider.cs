// Stand-in for NGUI's UISlider: a progress bar dragged along its width (the OnDrag message) or set by `value`.
using UnityEngine;

public class UISlider : UIProgressBar
{
	void OnDrag(Vector2 delta)
	{
		UIWidget widget = GetComponent<UIWidget>();
		value += delta.x / (widget != null ? widget.width : 100f);
	}
}
