/*
 * Walks the augmented mode from the main menu: a device without a back camera is refused, one with
 * it is asked about the printed marker, scanning can be cancelled back to the start screen, and
 * once the marker is seen the wave starts and plays as usual.
 */
using UnityEngine;
using Xunit;

public class AugmentedTests
{
	[Fact]
	public void AugmentedModeNeedsABackCameraScansForTheMarkerThenPlays()
	{
		string device = TestKit.KnownDevice();
		string output = TestKit.Play("cameras front\nwait 1\nclick StartButton\nwait 1\nclick MenuAugmentedGameplayButton\nwait 1\nshow\n"
			+ "click InfoOkButton\ncameras back\nwait 1\nclick MenuAugmentedGameplayButton\nwait 1\nshow\nclick InfoOkButton\nwait 1\nshow", device);
		string[] screens = output.Split("> show");
		Assert.Contains("InfoTitleLabel: No back facing camera found", screens[1]);
		Assert.Contains("InfoTitleLabel: Did you print out the marker?", screens[2]);
		// The main menu is still listed behind the marker question.
		Assert.Contains("MainMenuWindow(Clone)/MenuAugmentedGameplayButton", screens[2]);
		Assert.Contains("UpgradeWindow(Clone)/UpgradeNextButton", screens[3]);

		// Set before the next script so the image target made on entering the game uses this size.
		UserManager.AugmentationSize = 0.3f;
		output = TestKit.More("click UpgradeNextButton\nwait 2\nshow\nclick CloseScanningButton\nwait 1\nshow\nclick InfoOkButton\nwait 2\nshow");
		screens = output.Split("> show");
		// screens[0] holds the log of the commands before the first show, where the image target
		// is set up.
		Assert.Contains("image target ImageTarget size 16 x 16", screens[0]);
		Assert.Contains("HUD/ScanningLabel: ", screens[1]);
		Assert.DoesNotContain("HudRoot", screens[1]);
		Assert.Contains("InfoOkButton/Label: Exit", screens[2]);
		Assert.Contains("StartScreenWindow(Clone)/StartButton", screens[3]);

		TestKit.More("click StartButton\nwait 1\nclick MenuAugmentedGameplayButton\nwait 1\nclick InfoOkButton\nwait 1\n"
			+ "click UpgradeNextButton\nwait 2\nmarker seen");
		// Seeing the marker starts the wormhole animation before play begins.
		Assert.True(GameObject.Find("Wormhole").animation.isPlaying);
		output = TestKit.More("wait 2\npress ShootJoystick\ndrag SteerJoystick 50 0\nwait 3\nshow");
		Assert.DoesNotContain("ScanningLabel", output);
		Assert.Contains("HudRoot/PauseButton", output);
		Assert.Contains("HeaderTimeLabel: 01:57", output);
		Assert.NotEmpty(MainGameController.Instance.ActiveAsteroids);
	}
}
