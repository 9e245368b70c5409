// Stand-in for NGUI's UIRect: the base of widgets and panels, with alpha and the four edge anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// One edge's anchor: the edge sits at `relative` (0 = target's left/bottom, 1 = right/top) of the target's
	// rectangle plus `absolute` units. A target that is neither a UIRect nor a UIRoot counts as a point.
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;
		[System.NonSerialized] public UIRect rect;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	bool mAnchorsPending = true;

	public abstract float alpha { get; set; }

	// Alpha as shown: this rect's alpha times that of the nearest UIRect above it.
	public float finalAlpha
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect p = t.GetComponent<UIRect>();
				if (p != null) return alpha * p.finalAlpha;
			}
			return alpha;
		}
	}

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	// Corners (bottom-left, top-left, top-right, bottom-right) in this object's local space.
	public abstract Vector3[] localCorners { get; }

	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		ResetAnchors();
		UpdateAnchors();
	}

	public void ResetAnchors()
	{
		foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
			a.rect = a.target != null ? a.target.GetComponent<UIRect>() : null;
	}

	// Moves and resizes this rect so each anchored edge follows its target.
	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Transform parent = transform.parent;
		Vector3 pos = transform.localPosition;
		Vector3[] c = localCorners;
		float l = pos.x + c[0].x, r = pos.x + c[2].x, b = pos.y + c[0].y, tp = pos.y + c[2].y;
		if (leftAnchor.target != null) l = Edge(leftAnchor, parent, true);
		if (rightAnchor.target != null) r = Edge(rightAnchor, parent, true);
		if (bottomAnchor.target != null) b = Edge(bottomAnchor, parent, false);
		if (topAnchor.target != null) tp = Edge(topAnchor, parent, false);
		SetRect(l, b, r, tp);
	}

	// Places this rect at the given edges, in its parent's space.
	protected abstract void SetRect(float left, float bottom, float right, float top);

	static float Edge(AnchorPoint a, Transform parent, bool horizontal)
	{
		if (a.rect == null || a.rect.transform != a.target) a.rect = a.target.GetComponent<UIRect>();
		UIRoot root = a.rect == null ? a.target.GetComponent<UIRoot>() : null;
		Vector3[] c = a.rect != null ? a.rect.localCorners : root != null ? UIPanel.ScreenCorners(root) : new Vector3[4];
		float min = float.MaxValue, max = float.MinValue;
		foreach (Vector3 p in c)
		{
			Vector3 w = a.target.TransformPoint(p);
			if (parent != null) w = parent.InverseTransformPoint(w);
			float v = horizontal ? w.x : w.y;
			min = Mathf.Min(min, v);
			max = Mathf.Max(max, v);
		}
		return Mathf.Lerp(min, max, a.relative) + a.absolute;
	}

	protected virtual void OnEnable()
	{
		if (updateAnchors == AnchorUpdate.OnEnable) mAnchorsPending = true;
	}

	protected virtual void Update()
	{
		if (mAnchorsPending || updateAnchors == AnchorUpdate.OnUpdate)
		{
			mAnchorsPending = false;
			UpdateAnchors();
		}
	}
}
