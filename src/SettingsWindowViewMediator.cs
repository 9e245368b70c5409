/*
 * Settings window that shows the stored user preferences in its controls and writes each change
 * straight back to UserManager. Where a setting has a live effect, it is applied at once: the HUD
 * control flip and the global audio volume. The window also shows the bundle version and returns
 * to the previous menu, resuming a running game if one exists. Its feedback button opens a mail
 * draft prefilled with platform and hardware details.
 */
using UnityEngine;

public class SettingsWindowViewMediator : WindowViewMediatorBase {

	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _versionLabel;
	[SerializeField] private UIButton _backButton;
	[SerializeField] private UILabel _flipControlsTitle;
	[SerializeField] private UILabel _flipControlsExplanation;
	[SerializeField] private UIToggle _flipControlsToggl;
	[SerializeField] private UILabel _muteTitle;
	[SerializeField] private UILabel _muteExplanation;
	[SerializeField] private UIToggle _muteToggl;
	[SerializeField] private UILabel _augmentationSizeTitle;
	[SerializeField] private UILabel _augmentationSizeExplanation;
	[SerializeField] private UILabel _augmentationSmallLabel;
	[SerializeField] private UILabel _augmentationLargeLabel;
	[SerializeField] private UISlider _augmentationSizeSlider;
	
	[SerializeField] private UILabel _feedbackExplanation;
	[SerializeField] private UIButton _feedbackButton;
	
	// Use this for initialization
	protected void Start () {
		EventDelegate.Add(_backButton.onClick, BackButton_GotClicked);
		EventDelegate.Add(_flipControlsToggl.onChange, FlipControls_GotToggled);
		EventDelegate.Add(_muteToggl.onChange, Mute_GotToggled);
		EventDelegate.Add(_feedbackButton.onClick, FeedbackButton_GotClicked);
		
		EventDelegate.Add(_augmentationSizeSlider.onChange, AugmentationSizeSlider_GotChanged);
		
		// The handlers are registered before the stored values are applied. If these assignments
		// raise onChange, the handlers reapply the same stored values to the HUD and audio.
		_versionLabel.text = new TrackedBundleVersion().current.ToString();
		_flipControlsToggl.value = UserManager.FlipControls;
		_muteToggl.value = UserManager.Mute;
		_augmentationSizeSlider.value = UserManager.AugmentationSize;
	}
	
	public void BackButton_GotClicked()
	{
		if(ButtonsBlocked())
			return;
			
		// Navigation happens first, and the game controller is null-checked so the window also
		// works when no game controller exists.
		MenuManager.Instance.GoBack(false);
		
		// Resume if in game
		if(MainGameController.Instance != null)
			MainGameController.Instance.Resume();
	}
	
	public void FlipControls_GotToggled()
	{
		UserManager.FlipControls = _flipControlsToggl.value;
		HUD.SetFlipControls(_flipControlsToggl.value);
	}
	
	public void Mute_GotToggled()
	{
		UserManager.Mute = _muteToggl.value;
		// Muting sets the global listener volume to 0 and unmuting sets it to 1, so any other
		// volume level is overwritten.
		AudioListener.volume = _muteToggl.value ? 0 : 1;
	}
	
	public void AugmentationSizeSlider_GotChanged()
	{
		// Stores the raw slider value, which NGUI keeps between 0 and 1.
		UserManager.AugmentationSize = _augmentationSizeSlider.value;
	}
	
	public void FeedbackButton_GotClicked()
	{
		if(ButtonsBlocked())
			return;
			
		// The body starts with a placeholder line for the user's own text, followed by one "Name:
		// value" line per device property.
		string feedback = "...please input your feedback, rant, suggetions, love and hate here...";
		feedback += "\n\nThe following info about your device will help us to track down and solve problems you are reporting to us:\n";
		feedback += "Platform: " + Application.platform.ToString() + "\n";
		feedback += "Bundle Version: " + new TrackedBundleVersion().current.ToString();
		// One extra letter is appended directly after the version, and only where the genuine
		// check is available.
		if (Application.genuineCheckAvailable)
			feedback += Application.genuine ? "g" : "j";
		feedback += "\n";
		feedback += "Device Model: " + SystemInfo.deviceModel + "\n";
		feedback += "Device Type: " + SystemInfo.deviceType.ToString() + "\n";
		feedback += "Operating System: " + SystemInfo.operatingSystem + "\n";
		feedback += "CPU Count: " + SystemInfo.processorCount.ToString() + "\n";
		feedback += "CPU Type: " + SystemInfo.processorType + "\n";
		feedback += "System Memory Size: " + SystemInfo.systemMemorySize.ToString() + "\n";
		feedback += "Accelerometer Support: " + SystemInfo.supportsAccelerometer.ToString() + "\n";
		feedback += "Gyroscope Support: " + SystemInfo.supportsGyroscope.ToString() + "\n";
		feedback += "Image Effect Support: " + SystemInfo.supportsImageEffects.ToString() + "\n";
		feedback += "Graphics Device Name: " + SystemInfo.graphicsDeviceName + "\n";
		feedback += "Graphics Device Vendor: " + SystemInfo.graphicsDeviceVendor + "\n";
		feedback += "Graphics Device Version: " + SystemInfo.graphicsDeviceVersion + "\n";
		feedback += "Graphics Memory Size: " + SystemInfo.graphicsMemorySize.ToString() + "\n";
		feedback += "Graphics Max Texture Size: " + SystemInfo.maxTextureSize.ToString() + "\n";
		feedback += "Render Texture Support: " + SystemInfo.supportsRenderTextures.ToString() + "\n";
		feedback += "Supported Render Target Count: " + SystemInfo.supportedRenderTargetCount.ToString() + "\n";
		feedback += "Graphics Shader Level: " + SystemInfo.graphicsShaderLevel.ToString() + "\n";
		
		// The subject and body are URL-escaped, so spaces, newlines and device strings survive the
		// mailto URL.
		Application.OpenURL("mailto:support@gamestudio.example?subject=Asteroids%20AR%20Feedback&body="+ System.Uri.EscapeDataString(feedback));
	}
}
