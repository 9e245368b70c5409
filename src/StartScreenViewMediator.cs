/*
 * Title screen whose start sprite pulses by chaining fade tweens without end. Its start button
 * either loads the main game scene on first launch or goes to the main menu. It turns off the main
 * camera's SuperBlur while shown and turns it back on when closed.
 */
using UnityEngine;

public class StartScreenViewMediator : WindowViewMediatorBase {
	[SerializeField] private UIButton _startButton;
	[SerializeField] private UISprite _startSprite;
	
	
	public override bool ShowStatusCorner
	{
		get
		{
			return false;
		}
	}
	
	// Use this for initialization
	protected void Start () {
		EventDelegate.Add(_startButton.onClick, StartButton_GotClicked);
		
		// A zero-duration tween snaps the sprite to fully transparent before the one-second fade
		// in.
		TweenAlpha.Begin(_startSprite.gameObject, 0, 0);
		TweenAlpha tween = TweenAlpha.Begin(_startSprite.gameObject, 1.0f, 1.0f);
		EventDelegate.Add(tween.onFinished, AlphaTween_Finished);
	}
	
	public void StartButton_GotClicked()
	{
		if(ButtonsBlocked())
			return;
			
		if(ApplicationState.firstLaunch)
		{
			AdManager.Instance.BannerVisible = false;
			MenuManager.Instance.ShowLoader("Loading...");
			Application.LoadLevelAsync("MainGame");
		}
		else
		{
			MenuManager.Instance.GoToWindow(MenuManager.WindowType.MainMenuWindow, true);
		}
	}
	
	public void AlphaTween_Finished()
	{
		// Mathf.Abs(alpha - 1) targets 0 when the sprite is at 1 and targets 1 when it is at 0.
		// Re-registering the handler keeps the pulse going.
		TweenAlpha tween = TweenAlpha.Begin(_startSprite.gameObject, 1.0f, Mathf.Abs(_startSprite.alpha - 1.0f));
		EventDelegate.Add(tween.onFinished, AlphaTween_Finished);
	}
	
	public override void Show()
	{
		Camera.main.GetComponent<SuperBlur>().enabled = false;
		
		base.Show ();
	}
	
	public override void Close (bool destroy = false)
	{
		Camera.main.GetComponent<SuperBlur>().enabled = true;
		
		base.Close (destroy);
	}
}
