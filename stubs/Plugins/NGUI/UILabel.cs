// Stand-in for NGUI's UILabel: a widget showing a text (nothing is drawn; the text and its letter spacing are kept).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = "";
	[SerializeField] protected int mSpacingX = 0;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public int spacingX { get { return mSpacingX; } set { mSpacingX = value; } }
}
