// Stand-in for NGUI's UIScrollView: a scrolled area; nothing drags it here, so ResetPosition returns it to its start.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	Vector3 mStart;
	bool mHasStart;

	protected void Awake()
	{
		mStart = transform.localPosition;
		mHasStart = true;
	}

	public void ResetPosition()
	{
		if (mHasStart) transform.localPosition = mStart;
	}

	// No scroll bars are kept, so there is nothing to update.
	public void UpdateScrollbars(bool recalculateBounds) { }
}
