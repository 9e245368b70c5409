// Stand-in for NGUI's UIWidget: a rectangle with colour, alpha, size and pivot; its alpha also fades the widgets below it.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public int width { get { return mWidth; } set { mWidth = value; } }

	public int height { get { return mHeight; } set { mHeight = value; } }

	// Changing the pivot keeps the rectangle where it is and moves the transform instead.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			Vector2 before = pivotOffset;
			mPivot = value;
			Vector2 after = pivotOffset;
			transform.localPosition += new Vector3((after.x - before.x) * mWidth, (after.y - before.y) * mHeight, 0f);
		}
	}

	// Where the transform sits inside the rectangle: (0,0) bottom-left to (1,1) top-right.
	public Vector2 pivotOffset
	{
		get
		{
			int i = (int)mPivot;
			return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 o = pivotOffset;
			float l = -o.x * mWidth, b = -o.y * mHeight, r = l + mWidth, t = b + mHeight;
			return new[] { new Vector3(l, b, 0f), new Vector3(l, t, 0f), new Vector3(r, t, 0f), new Vector3(r, b, 0f) };
		}
	}

	protected override void SetRect(float left, float bottom, float right, float top)
	{
		mWidth = Mathf.Max(2, Mathf.FloorToInt(right - left + 0.5f));
		mHeight = Mathf.Max(2, Mathf.FloorToInt(top - bottom + 0.5f));
		Vector2 o = pivotOffset;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(left + o.x * (right - left), bottom + o.y * (top - bottom), p.z);
	}
}
