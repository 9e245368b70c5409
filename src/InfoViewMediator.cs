/*
 * Modal info or confirm popup with a title, a text and OK and Cancel buttons whose labels are
 * exposed as string properties. On Start it wires both buttons, stretches a blocker widget over
 * the first UI root and anchors the popup 400 units inside each root edge. It then makes itself
 * fully transparent and calls Show. Callers add handlers to onOkClick and onCancelClick, and a
 * click runs the matching list unless the base class reports buttons as blocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoViewMediator : ViewMediatorBase
{
	[SerializeField] private UILabel _infoTitleLabel;
	
	[SerializeField] private UILabel _infoTextLabel;
	
	[SerializeField] private UIWidget _blocker;
	
	[SerializeField] private UIButton _okButton;
	[SerializeField] private UILabel _okButtonLabel;
	
	[SerializeField] private UIButton _cancelButton;
	[SerializeField] private UILabel _cancelButtonLabel;
	
	/// <summary>
	/// OnOk and OnCancel execute these lists, and callers fill them.
	/// </summary>
	public List<EventDelegate> onOkClick = new List<EventDelegate>();
	public List<EventDelegate> onCancelClick = new List<EventDelegate>();
	
	protected virtual void Start()
	{
		EventDelegate.Add(_okButton.onClick, OnOk);

		EventDelegate.Add(_cancelButton.onClick, OnCancel);
		
		// Resize Popups to screen size
		Transform root = UIRoot.list[0].gameObject.transform;

		// Relative 0 or 1 with absolute 0 on every side makes the blocker cover the root exactly.
		_blocker.SetAnchor(root);
		_blocker.leftAnchor.relative = 0f;
		_blocker.leftAnchor.absolute = 0;
		_blocker.rightAnchor.relative = 1f;
		_blocker.rightAnchor.absolute = 0;
		_blocker.topAnchor.relative = 1f;
		_blocker.topAnchor.absolute = 0;
		_blocker.bottomAnchor.relative = 0f;
		_blocker.bottomAnchor.absolute = 0;
		_blocker.UpdateAnchors();
		
		UIWidget widget = GetComponent<UIWidget>();
		// Example: on a root 1920 units wide the popup spans from 400 to 1520, so it is 1120 wide
		// with a 400-unit margin on each side, and the same margin applies vertically.
		widget.SetAnchor(root);
		widget.leftAnchor.relative = 0f;
		widget.leftAnchor.absolute = 400;
		widget.rightAnchor.relative = 1f;
		widget.rightAnchor.absolute = -400;
		widget.topAnchor.relative = 1f;
		widget.topAnchor.absolute = -400;
		widget.bottomAnchor.relative = 0f;
		widget.bottomAnchor.absolute = 400;
		widget.UpdateAnchors();
		
		// Completely invisible while Show() isn't called
		TweenAlpha.Begin(gameObject, 0f, 0f);
		
		Show();
	}

	public string Title
	{
		get { return _infoTitleLabel.text; }
		set { _infoTitleLabel.text = value; }
	}
	
	public string Text
	{
		get { return _infoTextLabel.text; }
		set { _infoTextLabel.text = value; }
	}
	
	public string CancelButtonText
	{
		get { return _cancelButtonLabel.text; }
		set { _cancelButtonLabel.text = value; }
	}
	
	public string OkButtonText
	{
		get { return _okButtonLabel.text; }
		set { _okButtonLabel.text = value; }
	}
	
	public bool CancelButtonEnabled
	{
		get { return _cancelButton.gameObject.activeSelf; }
	}
	
	/// <summary>
	/// Deactivating the GameObject hides the button, and CancelButtonEnabled reads this back
	/// through activeSelf.
	/// </summary>
	public void SetCancelButtonEnabled(bool value)
	{
		_cancelButton.gameObject.SetActive(value);
	}
	
	public void OnOk()
	{
		if (ButtonsBlocked())
		{
			return;
		}

		EventDelegate.Execute(onOkClick);
	}
	
	public void OnCancel()
	{
		if (ButtonsBlocked())
		{
			return;
		}

		EventDelegate.Execute(onCancelClick);
	}
}
