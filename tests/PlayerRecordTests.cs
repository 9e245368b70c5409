/*
 * Tests that the player's record (credits, scores, upgrade levels, play time, waves, mute)
 * outlives a restart and is mirrored onto the Parse user. Each test starts the game with
 * TestKit.Play, given a device directory and sometimes a server directory. Calling Play again with
 * the same directories acts as a restart. After Play returns, UserManager and
 * ParseUser.CurrentUser hold the state of the latest run, so values set between two runs are what
 * the second run must load back.
 */
using System.IO;
using Parse;
using Xunit;

public class PlayerRecordTests
{
	[Fact]
	public void RecordSurvivesRestartAndParseUserIsRegisteredThenLoggedIn()
	{
		string device = TestKit.NewDir(), server = TestKit.NewDir();
		// Both directories are new and empty, so there is no stored user yet and a Parse user is
		// registered instead of logged in.
		string first = TestKit.Play("wait 1", device, server);
		Assert.Contains("Parse Registration was successful!", first);
		string objectId = ParseUser.CurrentUser.ObjectId;
		UserManager.Credits = 1234;
		UserManager.NewScoreAchieved(500);
		UserManager.SetMaxUnlockedUpgradeLevel("Shield", 2);
		UserManager.PlayTimeTotal = 61.5;
		UserManager.MaxWaveCompleted = 3;
		UserManager.Mute = true;

		// The second run reuses the same device and server directories, so it must find the saved
		// user, log in, and keep the same ObjectId.
		string second = TestKit.Play("wait 1", device, server);
		Assert.Contains("Parse Login successful!", second);
		Assert.DoesNotContain("Trying To Create Parse User", second);
		Assert.Equal(objectId, ParseUser.CurrentUser.ObjectId);
		Assert.Equal(1234, UserManager.Credits);
		Assert.Equal(500, UserManager.HighScore);
		Assert.Equal(2, UserManager.GetMaxUnlockedUpgradeLevel("Shield"));
		Assert.Equal(61.5, UserManager.PlayTimeTotal);
		Assert.Equal(3, UserManager.MaxWaveCompleted);
		Assert.True(UserManager.Mute);
		// The highScore and credits fields on the Parse user show that the local values also
		// reached the user record on the server side.
		Assert.Equal(500, ParseUser.CurrentUser.Get<int>("highScore"));
		Assert.Equal(1234, ParseUser.CurrentUser.Get<int>("credits"));
	}

	[Fact]
	public void NewScoreUpdatesTheParseUserOnlyWhenHigher()
	{
		TestKit.Play("wait 1", TestKit.NewDir(), TestKit.NewDir());
		UserManager.NewScoreAchieved(300);
		// 200 is lower than the stored 300, so HighScore and the Parse fields stay at 300, and
		// score24Hours holds that same best score.
		UserManager.NewScoreAchieved(200);
		Assert.Equal(300, UserManager.HighScore);
		Assert.Equal(300, ParseUser.CurrentUser.Get<int>("highScore"));
		Assert.Equal(300, ParseUser.CurrentUser.Get<int>("score24Hours"));
	}

	[Fact]
	public void UnreadableSavedDataStartsOverWithDefaults()
	{
		string device = TestKit.NewDir();
		// The stored UserData value can't be read back as user data. The run must then start over
		// with defaults (0 credits, high score 0) and still reach the start screen without
		// throwing.
		File.WriteAllText(Path.Combine(device, "PlayerPrefs.json"), "{\"UserData\": \"AAEAAAD/////AQAAAAAAAAAMAgAAAA==\"}");
		string output = TestKit.Play("wait 2\nshow", device);
		Assert.DoesNotContain("NullReferenceException", output);
		Assert.Contains("StatusCorner(Clone)/StatusCreditsLabel: 0", output);
		Assert.Contains("StartScreenWindow(Clone)/StartButton", output);
		Assert.Equal(0, UserManager.HighScore);
	}

	[Fact]
	public void WithoutServerTheRecordStillSavesLocally()
	{
		string device = TestKit.NewDir();
		// With no server directory, registration fails, yet the score is still saved locally and
		// the next run tries again to create the user.
		Assert.Contains("Parse Registration failed!", TestKit.Play("wait 1", device));
		UserManager.NewScoreAchieved(70);
		string second = TestKit.Play("wait 1", device);
		Assert.Contains("Trying To Create Parse User", second);
		Assert.Equal(70, UserManager.HighScore);
	}
}
