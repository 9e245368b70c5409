/*
 * Runs the main menu's buttons. Start wires each serialized button's click to a handler, and every
 * handler first checks ButtonsBlocked and does nothing while blocked. Handlers act through the
 * MenuManager singleton: they push the upgrade, leaderboard, settings or credits window, go back,
 * open an external page, or show a message pop-up. The augmented path first checks for a rear
 * camera and asks for confirmation. Only then does it set the static augmentation flag and switch
 * to landscape.
 */
using UnityEngine;

public class MainMenuWindowViewMediator : WindowViewMediatorBase
{
	[SerializeField]
	private UIButton _closeButton;

	[SerializeField]
	private UIButton _augmentedGameplayButton;

	[SerializeField]
	private UIButton _oldschoolGameplayButton;

	[SerializeField]
	private UIButton _facebookButton;

	[SerializeField]
	private UIButton _leaderboardButton;

	[SerializeField]
	private UIButton _settingsButton;

	[SerializeField]
	private UIButton _infoButton;

	/// <summary>
	/// Every serialized button must be assigned in the inspector, because an unassigned one fails
	/// here when its onClick is read.
	/// </summary>
	protected void Start()
	{
		EventDelegate.Add(_closeButton.onClick, CloseButton_GotClicked);
		EventDelegate.Add(_augmentedGameplayButton.onClick, AugmentedGameplayButton_GotClicked);
		EventDelegate.Add(_oldschoolGameplayButton.onClick, OldschoolGameplayButton_GotClicked);
		EventDelegate.Add(_facebookButton.onClick, FacebookButton_GotClicked);
		EventDelegate.Add(_leaderboardButton.onClick, LeaderboardButton_GotClicked);
		EventDelegate.Add(_settingsButton.onClick, SettingsButton_GotClicked);
		EventDelegate.Add(_infoButton.onClick, InfoButton_GotClicked);
	}

	private void CloseButton_GotClicked()
	{
		if (!ButtonsBlocked())
		{
			MenuManager.Instance.GoBack(true);
		}
	}

	private void AugmentedGameplayButton_GotClicked()
	{
		if (ButtonsBlocked())
		{
			return;
		}
		// A device counts as having a rear camera if any listed device is not front facing. With
		// no devices at all the flag stays false, so a phone with only a front camera and one with
		// no camera both get the no-camera message.
		bool hasBackCamera = false;
		for (int i = 0; i < WebCamTexture.devices.Length; i++)
		{
			if (!WebCamTexture.devices[i].isFrontFacing)
			{
				hasBackCamera = true;
				break;
			}
		}
		if (!hasBackCamera)
		{
			// This pop-up has no cancel button, and its OK button only closes the message.
			MenuManager.Instance.ShowMessage("No back facing camera found", "Your device has no camera. Please play the classic mode", false, MenuManager.Instance.CloseMessage, "OK", null, "Cancel");
		}
		else
		{
			// The cancel button is enabled here. Confirming calls ProceedWithAugmentedGameplay,
			// and cancelling only closes the pop-up.
			MenuManager.Instance.ShowMessage("Did you print out the marker?", "Without marker you cannot play the augmented mode. When the game starts, point your camera at the marker graphic.", true, ProceedWithAugmentedGameplay, "I'm ready", MenuManager.Instance.CloseMessage, "Cancel");
		}
	}

	private void ProceedWithAugmentedGameplay()
	{
		// Closes the confirmation pop-up first, then records the mode and opens the upgrade
		// window, forcing landscape orientation last.
		MenuManager.Instance.CloseMessage();
		ApplicationState.useAugmentation = true;
		MenuManager.Instance.GoToWindow(MenuManager.WindowType.UpgradeWindow, true);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}

	private void OldschoolGameplayButton_GotClicked()
	{
		if (!ButtonsBlocked())
		{
			// The flag is static and may still be true from an earlier augmented choice, so it is
			// reset explicitly here.
			ApplicationState.useAugmentation = false;
			MenuManager.Instance.GoToWindow(MenuManager.WindowType.UpgradeWindow, true);
		}
	}

	private void FacebookButton_GotClicked()
	{
		if (!ButtonsBlocked())
		{
			Application.OpenURL("http://www.fb.com/asteroidsar");
		}
	}

	private void LeaderboardButton_GotClicked()
	{
		if (!ButtonsBlocked())
		{
			MenuManager.Instance.GoToWindow(MenuManager.WindowType.LeaderBoardWindow, true);
		}
	}

	private void InfoButton_GotClicked()
	{
		if (!ButtonsBlocked())
		{
			MenuManager.Instance.GoToWindow(MenuManager.WindowType.CreditsWindow, true);
		}
	}

	private void SettingsButton_GotClicked()
	{
		if (!ButtonsBlocked())
		{
			MenuManager.Instance.GoToWindow(MenuManager.WindowType.SettingsWindow, true);
		}
	}
}
