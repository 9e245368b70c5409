/*
 * Drives the purchase window with scripted clicks, and uses OpenIAB test hooks to mark items as
 * owned or turn billing off before the run. OpenStore goes from the start screen through the
 * upgrade window into the credits store. Tests split their output on "> show", so each index from
 * 1 on is one screen dump in order.
 */
using OnePF;
using Xunit;

public class StoreTests
{
	const string OpenStore = "wait 1\nclick StartButton\nwait 1\nclick MenuOldschoolGameplayButton\nwait 1\nclick UpgradeGetCreditsButton\nwait 1\n";

	[Fact]
	public void StoreListsItsItemsAndBuyingFailsUnpaid()
	{
		string output = TestKit.Play(OpenStore + "show\nclick 0004_com.example.game.noadsPurchaseItem/PurchaseButton\nwait 1\nshow", TestKit.KnownDevice());
		// Index 0 is the output before the first show, so the first screen dump is at index 1.
		string[] screens = output.Split("> show");
		// Item names are a four-digit order number plus the product id. The trailing space and
		// newline pin the title exactly.
		Assert.Contains("0001_com.example.game.credits1000PurchaseItem/TitelLabel: Credits1000 \n", screens[1]);
		Assert.DoesNotContain("(Store)", screens[1]);
		// The price comes from the store listing: a dollar sign, one digit, then .99.
		Assert.Matches(@"0001_com.example.game.credits1000PurchaseItem/PriceLabel: \$\d\.99", screens[1]);
		Assert.Contains("0004_com.example.game.noadsPurchaseItem/DescriptionLabel: Noads for your game.", screens[1]);
		Assert.DoesNotContain("PurchaseConnectionLabel", screens[1]);
		// With no payment made, the purchase fails and the item is not recorded as bought.
		Assert.Contains("InfoTitleLabel: Purchase Failed", screens[2]);
		Assert.Contains("InfoTextLabel: Payment not completed", screens[2]);
		Assert.False(UserManager.HasBeenPurchased("com.example.game.noads"));
	}

	[Fact]
	public void RestoreAppliesOwnedItemsAndUpgradeLevels()
	{
		string output = TestKit.Play(OpenStore + "click PurchaseRestoreButton\nwait 1\nshow", TestKit.KnownDevice(), before: () =>
		{
			// These run before the game starts, so the restore finds both products already owned.
			OpenIAB.TestMarkOwned("com.example.game.noads");
			OpenIAB.TestMarkOwned("com.example.game.drone4");
		});
		Assert.Contains("restoreSucceededEvent", output);
		Assert.True(UserManager.HasBeenPurchased("com.example.game.noads"));
		// Restoring drone4 sets both the highest unlocked and the current Drone level to 4. Other
		// upgrades such as MainGun stay at 0.
		Assert.Equal(4, UserManager.GetMaxUnlockedUpgradeLevel("Drone"));
		Assert.Equal(4, UserManager.GetCurrentUpgradeLevel("Drone"));
		Assert.Equal(0, UserManager.GetMaxUnlockedUpgradeLevel("MainGun"));
		// The restored no-ads item leaves the list, while the credits pack can still be bought.
		Assert.DoesNotContain("noadsPurchaseItem", output.Split("> show")[1]);
		Assert.Contains("0001_com.example.game.credits1000PurchaseItem/PurchaseButton", output.Split("> show")[1]);
	}

	[Fact]
	public void OwnedConsumableIsNotRestored()
	{
		// The continue item is marked owned, but the restore must not record it as purchased.
		TestKit.Play(OpenStore + "click PurchaseRestoreButton\nwait 1", TestKit.KnownDevice(), before: () => OpenIAB.TestMarkOwned("com.example.game.continue"));
		Assert.False(UserManager.HasBeenPurchased("com.example.game.continue"));
	}

	[Fact]
	public void WithoutStoreTheConnectionLabelShows()
	{
		// When billing is reported as unsupported, no items are listed and the connection label is
		// shown instead.
		string output = TestKit.Play(OpenStore + "show", TestKit.KnownDevice(), before: () => OpenIAB.RunBillingSupported = false);
		Assert.Contains("PurchaseConnectionLabel", output);
		Assert.DoesNotContain("PurchaseItem", output);
	}
}
