/*
 * Covers how a game ends: a crash or a self-destruct opens the game-over window with a rank
 * against a server-side leaderboard, ending the game opens the results, and leaving saves progress
 * for the next launch. The public script constants and ClearWave are shared with the ad and invite
 * tests, and Leaderboard builds a store directory that TestKit.Play is pointed at.
 */
using System.Linq;
using Xunit;

public class GameOverTests
{
	/// <summary>
	/// From the start screen of a device that has played before, through the menu and the upgrade
	/// window into a running game.
	/// </summary>
	public const string ToGame = "wait 1\nclick StartButton\nwait 1\nclick MenuOldschoolGameplayButton\nwait 1\nclick UpgradeNextButton\nwait 2\n";
	/// <summary>
	/// Pushing both sticks starts the first wave; both are then released.
	/// </summary>
	public const string StartWave = "press ShootJoystick\ndrag ShootJoystick 60 0\npress SteerJoystick\ndrag SteerJoystick 0 80\n"
		+ "release ShootJoystick\nrelease SteerJoystick\nwait 0.5\n";
	/// <summary>
	/// Closes the game, confirms the self-destruct and waits for the game-over window.
	/// </summary>
	public const string SelfDestruct = "click CloseButton\nclick InfoOkButton\nwait 7\n";

	/// <summary>A Parse store whose all-time table is Me 1000 (the device returned), Ann 800, Bob 300.</summary>
	static string Leaderboard(out string device)
	{
		string server = TestKit.NewDir();
		TestKit.KnownDevice(server, "Ann", 800);
		TestKit.KnownDevice(server, "Bob", 300);
		device = TestKit.KnownDevice(server, "Me", 1000);
		return server;
	}

	/// <summary>Destroys the wave's asteroids and the ones they split into, so the wave is cleared.</summary>
	public static void ClearWave()
	{
		MainGameController game = MainGameController.Instance;
		// Damaging the first asteroid past its life destroys it and adds any split pieces to the
		// list, so the loop runs until those are gone too.
		while (game.ActiveAsteroids.Count > 0)
			game.ActiveAsteroids.First.Value.GetComponent<Asteroid>().CauseDamage(99999);
	}

	[Fact]
	public void CrashShowsGameOverContinueFailsUnpaidAndExitSavesToTheUpgradeWindow()
	{
		string server = Leaderboard(out string device);
		TestKit.Play(ToGame + StartWave, device, server);
		MainGameController game = MainGameController.Instance;
		game.Score += 500;
		game.Credits += 20;
		// An asteroid moved onto the ship wrecks it during the following wait.
		game.ActiveAsteroids.First.Value.transform.position = game.SpaceShip.transform.position;
		string output = TestKit.More("wait 7\nshow\nclick GameOverContinueButton\nwait 1\nshow\nclick InfoOkButton\nwait 1\n"
			+ "click GameOverEndGameButton\nwait 8\nshow\nclick ResultsExitButton\nwait 2\nshow");
		string[] screens = output.Split("> show");
		Assert.Contains("GameOverReasonLabel: You wrecked your Spaceship!", screens[1]);
		// The game's 500 sits below the stored 1000 and 800 but above 300, so it ranks 3rd.
		Assert.Contains("GameOverRankLabel: 3rd", screens[1]);
		Assert.Contains("ranking 3rd on the global leaderboard", screens[1]);
		Assert.Contains("InfoTitleLabel: Purchase failed", screens[2]);
		Assert.Contains("InfoTextLabel: Payment not completed", screens[2]);
		Assert.Contains("ResultsTitleLabel: Wave 1 incomplete", screens[3]);
		Assert.Contains("ResultsTotalValueLabel: 500\n", screens[3]);
		Assert.Contains("ResultsNextButtonLabel: Try Again!", screens[3]);
		Assert.Contains("Chartboost: dismissed interstitial", screens[3]);
		Assert.Contains("end timed event debugPlaySession {score=500, waveReached=1}", screens[3]);
		Assert.Contains("UpgradeWindow(Clone)/UpgradeNextButton", screens[4]);

		// A fresh launch on the same device and store reads what was saved: the stored high score
		// of 1000 is kept over 500, while this game's 20 credits are saved both locally and on the
		// server user.
		TestKit.Play("wait 1", device, server);
		Assert.Equal(1000, UserManager.HighScore);
		Assert.Equal(20, UserManager.Credits);
		Assert.True(UserManager.PlayTimeTotal > 0);
		Assert.Equal(20, Parse.ParseUser.CurrentUser.Get<int>("credits"));
	}

	[Theory]
	[InlineData(true, "4th", "With your current score, you would be ranking 4th on the global leaderboard")]
	[InlineData(false, "Not ranked", "Bad luck space cowboy!")]
	public void TimeUpShowsTheRankBelowTheTableOrNotRankedWithoutOne(bool leaderboard, string rank, string message)
	{
		string device = null;
		// Without a store there is no table, so the rank reads Not ranked; with one, 100 falls
		// below all three entries and ranks 4th.
		string server = leaderboard ? Leaderboard(out device) : null;
		TestKit.Play(ToGame, device ?? TestKit.KnownDevice(name: "Me"), server);
		MainGameController.Instance.Score = 100;
		string output = TestKit.More(SelfDestruct + "show");
		Assert.Contains("GameOverReasonLabel: Time is up!", output);
		Assert.Contains("GameOverRankLabel: " + rank + "\n", output);
		Assert.Contains("GameOverMessageLabel: " + message, output);
	}

	/// <summary>
	/// A cleared wave scores its points plus 10 a whole second left, times the multiplier (0.03 an
	/// invited friend) over the score of the waves before; credits are multiplied and cut to whole ones.
	/// </summary>
	[Theory]
	[InlineData(0, "")]
	[InlineData(2, "+2")]
	public void ClearedWaveAddsTheTimeBonusAndTheMultiplier(int friends, string creditsBonus)
	{
		TestKit.Play(ToGame, TestKit.KnownDevice(name: "Me"));
		MainGameController game = MainGameController.Instance;
		game.Score = 5000;
		TestKit.More(StartWave);
		ApplicationState.invitedFacebookUsers = Enumerable.Range(1, friends).Select(i => "friend" + i).ToArray();
		game.Score += 1000;
		game.Credits += 40;
		ClearWave();
		// Taken right after the clear from the remaining countdown; with two friends and, say, 100
		// s left, 5000 + (1000 + 1000) × 106 / 100 = 7120, and the 40 wave credits × 1.06 = 42.4
		// show +2.
		int total = 5000 + (game.Score - 5000 + 10 * (int)game.CountDown.Value.TotalSeconds) * (100 + 3 * friends) / 100;
		string output = TestKit.More("wait 12\nshow");
		Assert.Contains("ResultsTitleLabel: Wave 1 complete", output);
		Assert.Contains("ResultsTotalValueLabel: " + total + "\n", output);
		Assert.Contains("ResultsCreditsBonusValueLabel: " + creditsBonus + "\n", output);
		TestKit.More("click ResultsNextButton\nwait 1");
		// Next applies the shown total as the game's score.
		Assert.Equal(total, game.Score);
	}

	[Theory]
	[InlineData(1, "1st")]
	[InlineData(22, "22nd")]
	[InlineData(103, "103rd")]
	[InlineData(4, "4th")]
	[InlineData(111, "111th")]
	public void RanksReadAsOrdinals(int rank, string text)
	{
		// Endings 11 to 13 take th even past 100, as 111th shows, while 22 and 103 take nd and rd.
		Assert.Equal(text, OrdinalNumber.GetString(rank));
	}
}
