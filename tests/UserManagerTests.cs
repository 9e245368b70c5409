/*
 * Checks that upgrade levels are kept through PlayerPrefs and read back after UserManager's cached
 * data is cleared. Also checks that a current level above the unlocked maximum is rejected.
 */
using System;
using System.Reflection;
using Xunit;

public class UserManagerTests
{
	static void DropCachedUserData()
	{
		// Clears the private static cache through reflection, so the next read must load from
		// storage.
		typeof(UserManager).GetField("_userData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	[Fact]
	public void UpgradeLevelsSurviveThroughPlayerPrefs()
	{
		TestKit.Fresh(TestKit.NewDir());
		Assert.Equal(0, UserManager.GetCurrentUpgradeLevel("MainGun"));
		UserManager.SetMaxUnlockedUpgradeLevel("MainGun", 2);
		UserManager.SetCurrentUpgradeLevel("MainGun", 1);
		// Level 3 is above the unlocked 2, and Shield has nothing unlocked (its maximum reads -1),
		// so both calls throw.
		Assert.Throws<ArgumentException>(() => UserManager.SetCurrentUpgradeLevel("MainGun", 3));
		Assert.Throws<ArgumentException>(() => UserManager.SetCurrentUpgradeLevel("Shield", 0));

		DropCachedUserData();
		UnityEngine.Host.Reset();

		Assert.Equal(1, UserManager.GetCurrentUpgradeLevel("MainGun"));
		Assert.Equal(2, UserManager.GetMaxUnlockedUpgradeLevel("MainGun"));
		Assert.Equal(-1, UserManager.GetMaxUnlockedUpgradeLevel("Shield"));
	}
}
