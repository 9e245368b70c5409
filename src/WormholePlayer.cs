/*
 * Starts the game once the image target is tracked. On the first TRACKED status it plays the
 * animation and starts the game. It then swaps the scanner UI for the HUD, closes any message and
 * disables this component. Update polls for the tagged target to catch one that is already
 * tracked, and the scanner close button offers to return to the main menu.
 */
using UnityEngine;

public class WormholePlayer : MonoBehaviour, ITrackableEventHandler
{
	private bool _played;
	public GameObject _wormholeParticles;
	private bool _registered;

	void Start ()
	{
		EventDelegate.Add(HUD.CloseScanningButton.GetComponent<UIButton>().onClick, ScannerCloseButtonClicked);
	}

	void Update ()
	{
		if (!_registered)
		{
			GameObject obj = GameObject.FindGameObjectWithTag("VuforiaTarget");
			if (obj != null)
			{
				ImageTargetBehaviour ib = obj.GetComponent<ImageTargetBehaviour>();
				if (ib.CurrentStatus == TrackableBehaviour.Status.TRACKED)
				{
					// manually call OnTrackableStateChanged if target is already tracked when scanner window is opened
					OnTrackableStateChanged(TrackableBehaviour.Status.NO_POSE, TrackableBehaviour.Status.TRACKED);
					MainGameController.Instance._imageTargetBehaviour = ib;
					_registered = true;
				}
			}
		}
	}
	
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus) 
	{
		DebugLog.Log("OnTrackableStateChanged: " + newStatus.ToString());
		
		if (!_played && newStatus == TrackableBehaviour.Status.TRACKED)
		{
			_played = true;
			animation.Play ();
			MainGameController.Instance.StartGame();
			HUD.FadeInHud ( false );
			HUD.FadeOutScanner();
			MenuManager.Instance.CloseMessage();
			
			// Disabling stops the Update polling, while _played still guards any further state
			// callbacks.
			enabled = false;
		}
	}
	
	private void ScannerCloseButtonClicked()
	{
		MenuManager.Instance.ShowMessage("Exit to main menu", "Did you forget to print out the singularity marker?", true, GoToMainMenu, "Exit", MenuManager.Instance.CloseMessage, "Keep Scanning");
	}
	
	private void GoToMainMenu()
	{
		// Tells MenuManager which window to open after the MainMenu scene has loaded.
		MenuManager.NextWindowToNavigateTo = MenuManager.WindowType.StartScreenWindow;
		Application.LoadLevel("MainMenu");
	}
}
