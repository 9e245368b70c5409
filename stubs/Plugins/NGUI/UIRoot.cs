// Stand-in for NGUI's UIRoot: the top of a UI; `list` holds the enabled roots and `activeHeight` is the UI's height in units.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

	static List<UIRoot> mList = new List<UIRoot>();

	// Enabled roots, oldest first (destroyed ones dropped).
	public static List<UIRoot> list
	{
		get
		{
			mList.RemoveAll(r => r == null);
			return mList;
		}
	}

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	// Pixel-perfect: the screen height kept within the minimum and maximum; otherwise the fixed manual height.
	public int activeHeight
	{
		get
		{
			if (scalingStyle != Scaling.PixelPerfect) return manualHeight;
			return Mathf.Clamp(Mathf.Max(2, Screen.height), minimumHeight, maximumHeight);
		}
	}

	protected void OnEnable() { mList.Add(this); }
	protected void OnDisable() { mList.Remove(this); }
}
