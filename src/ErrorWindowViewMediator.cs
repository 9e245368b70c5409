/*
 * Error popup: ShowError fills the title and message labels before showing the window, and the
 * close button hands this GameObject to MenuManager.CloseError.
 */
using UnityEngine;

public class ErrorWindowViewMediator : WindowViewMediatorBase
{
	[SerializeField] private UIButton _closeButton;
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _message;
	
	public void ShowError( string title, string message )
	{
		_title.text = title;
		_message.text = message;
		Show();
	}
	
	protected void Start ()
	{
		EventDelegate.Add(_closeButton.onClick, CloseButton_GotClicked);
	}
	
	private void CloseButton_GotClicked()
	{
		MenuManager.Instance.CloseError( gameObject );
	}


}
