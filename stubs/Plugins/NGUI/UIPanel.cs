// Stand-in for NGUI's UIPanel: the rect that holds widgets; its alpha fades them all. Not clipped, it covers the screen.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public override Vector3[] localCorners { get { return ScreenCorners(GetComponent<UIRoot>()); } }

	// The screen in UI units (the root's active height, at the screen's aspect), centred on the object.
	internal static Vector3[] ScreenCorners(UIRoot root)
	{
		if (root == null && UIRoot.list.Count > 0) root = UIRoot.list[0];
		float h = root != null ? root.activeHeight : Screen.height;
		float w = h * Screen.width / Mathf.Max(1, Screen.height);
		return new[] { new Vector3(-w / 2, -h / 2, 0f), new Vector3(-w / 2, h / 2, 0f), new Vector3(w / 2, h / 2, 0f), new Vector3(w / 2, -h / 2, 0f) };
	}

	protected override void SetRect(float left, float bottom, float right, float top) { }
}
