/*
 * Tests the upgrade window: buying levels with credits, the path into the store when credits are
 * short, choosing among unlocked levels with plus and minus, and levels that go to the real-money
 * store. Each test opens the window, changes UserManager directly, then sends more clicks through
 * TestKit.More. Reopen is needed after a direct change because the list reads levels only when it
 * opens. ActiveMenuDrones counts visible menu drones, whose number follows the current Drone
 * level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UpgradeTests
{
	/// <summary>Opens the upgrade window on a device that has started once.</summary>
	static void OpenUpgradeWindow(bool storeAvailable = true)
	{
		TestKit.Play("wait 1\nclick StartButton\nwait 1\nclick MenuOldschoolGameplayButton\nwait 1", TestKit.KnownDevice(),
			before: () => OnePF.OpenIAB.RunBillingSupported = storeAvailable);
	}

	/// <summary>Closes and opens the upgrade window, so its list shows levels a test has set.</summary>
	const string Reopen = "click UpgradeBackButton\nwait 1\nclick MenuOldschoolGameplayButton\nwait 1\n";

	static int ActiveMenuDrones()
	{
		// Inactive drones stay in the scene, so only those active in the hierarchy are counted.
		return Object.FindObjectsOfType<MenuDrone>().Count(d => d.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BuyingWithEnoughCreditsAsksDeductsAndRaisesTheLevel()
	{
		OpenUpgradeWindow();
		UserManager.Credits = 1000;
		// The first show captures the confirm dialog; the second captures the window after OK is
		// accepted.
		string output = TestKit.More("click 0003_DroneUpgradeItem/UpgradeButton\nwait 1\nshow\nclick InfoOkButton\nwait 3\nshow");
		string[] screens = output.Split("> show");
		Assert.Contains("InfoTextLabel: This upgrade costs 800 credits, would you like to continue?", screens[1]);
		// 1000 credits minus the 800 price of Drone level 1 leaves 200. Buying also selects the
		// new level, so one menu drone shows.
		Assert.Equal(200, UserManager.Credits);
		Assert.Equal(1, UserManager.GetMaxUnlockedUpgradeLevel("Drone"));
		Assert.Equal(1, UserManager.GetCurrentUpgradeLevel("Drone"));
		Assert.Contains("0003_DroneUpgradeItem/CurrentLevelTitle: Current Level: 1", screens[2]);
		Assert.Contains("StatusCreditsLabel: 200", screens[2]);
		Assert.Equal(1, ActiveMenuDrones());
	}

	[Fact]
	public void TooFewCreditsOffersTheStore()
	{
		OpenUpgradeWindow();
		// No credits are set, so the MainGun upgrade can't be paid for. OK in that dialog opens
		// the purchase window, and the level stays at 0.
		string output = TestKit.More("click 0001_MainGunUpgradeItem/UpgradeButton\nwait 1\nshow\nclick InfoOkButton\nwait 1\nshow");
		string[] screens = output.Split("> show");
		Assert.Contains("InfoTitleLabel: Not Enough Credits", screens[1]);
		Assert.Contains("PurchaseWindow(Clone)/PurchaseBackButton", screens[2]);
		Assert.Equal(0, UserManager.GetMaxUnlockedUpgradeLevel("MainGun"));
	}

	[Fact]
	public void PlusAndMinusChooseAmongTheUnlockedLevels()
	{
		OpenUpgradeWindow();
		UserManager.SetMaxUnlockedUpgradeLevel("Drone", 2);
		// Three plus clicks with two levels unlocked stop at 2, the highest unlocked level.
		TestKit.More(Reopen + "click 0003_DroneUpgradeItem/PlusButton\nclick 0003_DroneUpgradeItem/PlusButton\nclick 0003_DroneUpgradeItem/PlusButton");
		Assert.Equal(2, UserManager.GetCurrentUpgradeLevel("Drone"));
		Assert.Equal(2, ActiveMenuDrones());
		string output = TestKit.More("click 0003_DroneUpgradeItem/MinusButton\nwait 1\nshow");
		Assert.Equal(1, UserManager.GetCurrentUpgradeLevel("Drone"));
		Assert.Contains("0003_DroneUpgradeItem/CurrentLevelTitle: Current Level: 1", output);
		Assert.Equal(1, ActiveMenuDrones());
		// From level 1, the first minus reaches 0 and the second minus leaves it there.
		TestKit.More("click 0003_DroneUpgradeItem/MinusButton\nclick 0003_DroneUpgradeItem/MinusButton");
		Assert.Equal(0, UserManager.GetCurrentUpgradeLevel("Drone"));

		// Buying unlocks the level after the highest unlocked one, at that level's price.
		UserManager.Credits = 10000;
		output = TestKit.More(Reopen + "click 0003_DroneUpgradeItem/UpgradeButton\nwait 1\nshow\nclick InfoOkButton\nwait 1");
		// With Drone unlocked to 2, level 3 is bought for 6000, so 10000 - 6000 leaves 4000.
		Assert.Contains("InfoTextLabel: This upgrade costs 6000 credits, would you like to continue?", output);
		Assert.Equal(4000, UserManager.Credits);
		Assert.Equal(3, UserManager.GetMaxUnlockedUpgradeLevel("Drone"));
	}

	[Theory]
	[InlineData(true, "Payment not completed")]
	[InlineData(false, "Billing service unavailable on device")]
	public void RealMoneyLevelGoesToTheStoreAndFailsUnpaid(bool storeAvailable, string reason)
	{
		OpenUpgradeWindow(storeAvailable);
		UserManager.SetMaxUnlockedUpgradeLevel("Drone", 3);
		UserManager.SetCurrentUpgradeLevel("Drone", 3);
		// With level 3 already unlocked, the next Drone level goes to the store. The large credit
		// balance stays untouched and the unlocked level stays at 3.
		UserManager.Credits = 100000;
		string output = TestKit.More(Reopen + "click 0003_DroneUpgradeItem/UpgradeButton\nwait 2\nshow");
		Assert.Contains("InfoTitleLabel: Purchase Failed", output);
		// The failure reason depends on billing: "Payment not completed" when it is supported,
		// "Billing service unavailable on device" when it is not.
		Assert.Contains("InfoTextLabel: " + reason, output);
		Assert.Equal(3, UserManager.GetMaxUnlockedUpgradeLevel("Drone"));
		Assert.Equal(100000, UserManager.Credits);
	}
}
