/*
 * Credits window that hides the status corner and, when its close button is clicked and the base
 * class does not report buttons as blocked, navigates back through MenuManager.
 */
using UnityEngine;

public class CreditsWindowViewMediator : WindowViewMediatorBase
{
	[SerializeField] private UIButton _closeButton;
	
	public override bool ShowStatusCorner
	{	
		get { return false; }
	}
	
	protected void Start ()
	{
		EventDelegate.Add(_closeButton.onClick, CloseButton_GotClicked);
	}
	
	public void CloseButton_GotClicked()
	{
		if (ButtonsBlocked())
		{
			return;
		}
		
		MenuManager.Instance.GoBack( true );
	}


}
