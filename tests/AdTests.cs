/*
 * Drives a game to its end and checks what the results window's Next button does: with the no-ads
 * purchase the game reloads at once, without it an interstitial ad shows first, and a new record
 * first asks for a name and then for a rating. Each test splits the run's output on "> show", so
 * every piece holds one printed screen plus the log of the commands that follow it, up to the next
 * show.
 */
using Xunit;

public class AdTests
{
	/// <summary>
	/// Self-destructs the ship, ends the game from the game-over window and waits long enough for
	/// the results window to be on screen.
	/// </summary>
	const string EndGame = GameOverTests.SelfDestruct + "click GameOverEndGameButton\nwait 8\n";

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TryAgainShowsTheInterstitialUnlessNoAdsIsBoughtThenReloadsTheGame(bool noAds)
	{
		TestKit.Play(GameOverTests.ToGame, TestKit.KnownDevice(name: "Me"));
		if (noAds)
			UserManager.SetPurchased("com.example.game.noads");
		string output = TestKit.More(EndGame + "show\nclick ResultsNextButton\nwait 0.5\nshow\nwait 1\nshow");
		string[] screens = output.Split("> show");
		Assert.Contains("ResultsNextButtonLabel: Try Again!", screens[1]);
		// Each Equal ties a log line to the purchase flag, so exactly one of the two paths must be
		// logged; the reload lands in the same piece only without ads, because the ad path logs
		// its dismissal during the later wait.
		Assert.Equal(!noAds, screens[1].Contains("Chartboost: showing blank interstitial"));
		Assert.Equal(noAds, screens[1].Contains("NoAds has been purchased, skipping chartboost ads."));
		Assert.Equal(noAds, screens[1].Contains("loading MainGame Scene"));
		Assert.Equal(!noAds, screens[2].Contains("Chartboost: dismissed interstitial"));
		Assert.Contains("HeaderTimeLabel: 02:00", screens[3]);
		Assert.Contains("ShootIndicatorLabel: Drag to shoot", screens[3]);
	}

	[Theory]
	[InlineData("yes", "Yes")]
	[InlineData("no", "No")]
	[InlineData("later", "RemindMe")]
	public void RecordTakesANameAndTheNextAdBreakAsksForARating(string answer, string choice)
	{
		TestKit.Play(GameOverTests.ToGame, TestKit.KnownDevice(name: "Me"));
		// 700 is set as a new record, so the results offer Next rather than Try Again and hide the
		// exit button.
		MainGameController.Instance.Score = 700;
		string output = TestKit.More(EndGame + "show\nclick ResultsNextButton\nwait 2\nshow\ntype HighScoreNameLabel Bob\nclick HighScoreOkButton\nwait 6\n"
			+ "rate " + answer + "\nclick ResultsNextButton\nwait 1\nshow");
		string[] screens = output.Split("> show");
		Assert.Contains("ResultsNextButtonLabel: Next", screens[1]);
		Assert.DoesNotContain("ResultsExitButton", screens[1]);
		Assert.Contains("HighScoreScoreLabel: 700", screens[2]);
		Assert.Equal("Bob", UserManager.ScreenName);
		Assert.Equal(700, UserManager.HighScore);
		Assert.Contains("UniRate: prompt shown", screens[2]);
		// The rate command's answer is logged under a different choice name, so later is expected
		// as RemindMe.
		Assert.Contains("event debugUniRate {userChoice=" + choice + ",", screens[2]);
		// At this break the rating prompt takes the place of the interstitial ad, and the game
		// still reloads after the answer.
		Assert.DoesNotContain("Chartboost: showing", screens[2]);
		Assert.Contains("loading MainGame Scene", screens[2]);
		Assert.Contains("HeaderTimeLabel: 02:00", screens[3]);
	}
}
