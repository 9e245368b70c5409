/*
 * Covers the menus outside the game: the start screen on launch, the quality level chosen from the
 * screen height, moving between menu windows, messages that cover the buttons below them, saved
 * settings, and the error windows fed by logged messages. Host sets the screen size and records a
 * quit request; a device from TestKit.KnownDevice has started before, while TestKit.Play without
 * one is a first launch.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartShowsTheStartScreenWithStatusCornerAndMenuMusic()
	{
		string output = TestKit.Play("wait 2\nshow");
		// A launch at the default 1280 × 720 screen sets quality level 2, and the status corner
		// shows zero score and credits.
		Assert.Contains("Setting Quality Level to 2", output);
		Assert.Contains("StartScreenWindow(Clone)/StartButton", output);
		Assert.Contains("StatusCorner(Clone)/StatusScoreLabel: 0", output);
		Assert.Contains("StatusCorner(Clone)/StatusCreditsLabel: 0", output);
		Assert.DoesNotContain("ErrorTitle", output);
		Assert.Equal(SoundManager.MusicTrack.MenuMusic, SoundManager.Instance.PlayingTrack);
		Assert.Contains("Facebook: Init", output);
	}

	[Theory]
	[InlineData(480, 0)]
	[InlineData(600, 1)]
	[InlineData(601, 2)]
	public void QualityLevelFollowsScreenHeight(int height, int level)
	{
		// The width follows 16:9; 480 gives 0, 600 still gives 1 and 601 already gives 2.
		Host.SetScreen(height * 16 / 9, height);
		try
		{
			Assert.Contains("Setting Quality Level to " + level, TestKit.Play("wait 0.1"));
		}
		finally
		{
			// Restores the default 1280 × 720 screen for the tests that follow.
			Host.SetScreen(1280, 720);
		}
	}

	[Fact]
	public void DelegateTestLogsItsCallsWhenInitLoads()
	{
		string output = TestKit.Play("");
		Assert.Contains("HandleWithArgument(string message): testCallback", output);
		Assert.Contains("HandleWithArgument(string message): testEvent", output);
	}

	[Fact]
	public void FirstLaunchGoesStraightIntoTheGame()
	{
		// A device with no earlier start skips the menu: Start leads straight into a game.
		string output = TestKit.Play("wait 1\nclick StartButton\nwait 1\nshow");
		Assert.Contains("HeaderTimeLabel", output);
		Assert.DoesNotContain("MenuOldschoolGameplayButton", output);
	}

	[Fact]
	public void MenuWindowsOpenAndGoBack()
	{
		// Each window is opened from the main menu and left by its back button or Escape; the
		// Facebook button opens a page and the close button returns to the start screen.
		string output = TestKit.Play("wait 1\nclick StartButton\nwait 1\nclick MenuOldschoolGameplayButton\nwait 1\nshow\n"
			+ "click UpgradeBackButton\nwait 1\nclick MenuLeaderboardButton\nwait 1\nshow\nclick ToplistBackButton\nwait 1\n"
			+ "click MenuInfoButton\nwait 1\nshow\nkey Escape\nwait 1\nclick MenuFacebookButton\nclick MenuCloseButton\nwait 1\nshow",
			TestKit.KnownDevice());
		string[] screens = output.Split("> show");
		Assert.Contains("UpgradeWindow(Clone)/UpgradeNextButton", screens[1]);
		Assert.Contains("LeaderboardWindow(Clone)/ToplistTitle", screens[2]);
		Assert.Contains("CreditsWindow(Clone)/CreditsCloseButton", screens[3]);
		Assert.Contains("OpenURL: http://www.fb.com/asteroidsar", screens[3]);
		Assert.Contains("StartScreenWindow(Clone)/StartButton", screens[4]);
		Assert.DoesNotContain("MainMenuWindow", screens[4]);
		// Escape on the start screen is the only step here that asks to quit.
		Assert.False(Host.QuitRequested);

		TestKit.More("key Escape");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void MessageBlocksTheButtonsUnderIt()
	{
		string output = TestKit.Play("cameras none\nwait 1\nclick StartButton\nwait 1\nclick MenuAugmentedGameplayButton\nwait 1\n"
			+ "click MenuSettingsButton\nwait 1\nshow\nclick InfoOkButton\nwait 1\nclick MenuSettingsButton\nwait 1\nshow", TestKit.KnownDevice());
		string[] screens = output.Split("> show");
		// With no camera the augmented button opens a message that covers the settings button, so
		// that click is refused; after OK the same click opens the settings.
		Assert.Contains("MenuSettingsButton is covered", screens[0]);
		Assert.Contains("InfoTitleLabel: No back facing camera found", screens[1]);
		Assert.DoesNotContain("SettingsWindow", screens[1]);
		Assert.Contains("SettingsWindow(Clone)/SettingsVersionLabel: 1.0.0", screens[2]);
	}

	[Fact]
	public void SettingsAreSavedAndFeedbackCarriesTheDevice()
	{
		string device = TestKit.KnownDevice();
		string output = TestKit.Play("wait 1\nclick StartButton\nwait 1\nclick MenuSettingsButton\nwait 1\nclick SettingsMuteToggl\n"
			+ "click SettingsFlipControlsToggl\ndrag SettingsAugmentationSizeSlider -20 0\nclick SettingsFeedbackButton", device);
		// The feedback mail body carries the device model, escaped for the link.
		Assert.Contains("OpenURL: mailto:support@gamestudio.example?subject=Asteroids%20AR%20Feedback&body=", output);
		Assert.Contains("%0ADevice%20Model%3A%20" + System.Uri.EscapeDataString(SystemInfo.deviceModel) + "%0A", output);
		Assert.Equal(0f, AudioListener.volume);

		// A second launch on the same device must load the saved mute, flipped controls and
		// augmentation size, and the loaded mute again sets the volume to 0.
		TestKit.Play("wait 1", device);
		Assert.True(UserManager.Mute);
		Assert.True(UserManager.FlipControls);
		// Dragging the slider 20 units left leaves 0.3.
		Assert.Equal(0.3f, UserManager.AugmentationSize, 3);
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void GoingBackWhileTheMenuFadesOutShowsItAgain()
	{
		// Back is clicked 0.1 s after opening settings, while the main menu is still fading out,
		// and the menu still comes back.
		string output = TestKit.Play("wait 1\nclick StartButton\nwait 1\nclick MenuSettingsButton\nwait 0.1\nclick SettingsBackButton\nwait 1\nshow",
			TestKit.KnownDevice());
		Assert.Contains("MainMenuWindow(Clone)/MenuSettingsButton", output.Split("> show")[1]);
	}

	[Fact]
	public void ErrorsOfOtherThreadsShowOnTheMainThreadAndAGoneMenuShowsNone()
	{
		TestKit.Play("wait 1");
		// An error logged on a worker thread shows in the error window once the main thread runs
		// again, with its newline escaped before the separator.
		System.Threading.Tasks.Task.Run(() => Debug.LogError("background problem")).Wait();
		Assert.Contains("background problem\\n---\\n", TestKit.More("wait 0.1\nshow"));

		// Once the menu manager is destroyed, a logged error no longer opens a window.
		Object.DestroyImmediate(MenuManager.Instance);
		Debug.LogError("late problem");
		Assert.DoesNotContain("late problem", TestKit.More("wait 0.1\nshow"));
	}

	[Fact]
	public void LoggedErrorsStackUpInErrorWindows()
	{
		TestKit.Play("wait 1");
		Debug.LogWarning("first problem");
		Debug.LogError("second problem");
		// Error windows stack with the newest on top: the error shows first, and closing it
		// uncovers the warning logged before it.
		string output = TestKit.More("wait 1\nshow\nclick ErrorCloseButton\nwait 1\nshow");
		string[] screens = output.Split("> show");
		Assert.Contains("ErrorTitle: Error", screens[1]);
		Assert.Contains("second problem\\n---\\n", screens[1]);
		Assert.DoesNotContain("first problem", screens[1]);
		Assert.Contains("ErrorTitle: Warning", screens[2]);
		Assert.Contains("first problem", screens[2]);
		Assert.DoesNotContain("second problem", screens[2]);
	}
}
