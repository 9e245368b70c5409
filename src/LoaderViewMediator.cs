/*
 * Loading overlay that on Start stretches a blocker widget across the first UI root, starts fully
 * transparent through a zero-length alpha tween and then calls Show; Message reads and writes the
 * loader label.
 */
using UnityEngine;

public class LoaderViewMediator : ViewMediatorBase
{
	[SerializeField] private UILabel _loaderTextLabel;
	
	[SerializeField] private UIWidget _blocker;
	
	protected virtual void Start()
	{		
		// Resize Popups to screen size
		Transform root = UIRoot.list[0].gameObject.transform;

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
		
		// Completely invisible while Show() isn't called
		TweenAlpha.Begin(gameObject, 0f, 0f);
		
		Show();
	}

	public string Message
	{
		get { return _loaderTextLabel.text; }
		set { _loaderTextLabel.text = value; }
	}
	
}
