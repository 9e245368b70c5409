// Stand-in for NGUI's UIInput: a text field; `value` is shown in its label, `selection` is the focused field.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput selection;

	public UILabel label;

	// The typed text; it is written to the label (this object's own UILabel when none is set).
	public string value
	{
		get { return Label() != null ? label.text : ""; }
		set { if (Label() != null) label.text = value; }
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	UILabel Label()
	{
		if (label == null) label = GetComponent<UILabel>();
		return label;
	}
}
