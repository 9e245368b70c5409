/*
 * Checks the results window's invite flow: logging in, inviting friends to raise the score
 * multiplier, the bonus that applies only to the last wave, and the saved profile fields.
 * GameOverResults builds the same ended game for most tests, and the facebook commands in each
 * script fix what the login and friend list return before the invite is clicked.
 */
using System;
using System.Globalization;
using Xunit;

public class FacebookTests
{
	/// <summary>
	/// Opens the multiplier prompt, confirms it and waits for the login, the invites and the
	/// results to update.
	/// </summary>
	const string Invite = "click ResultsIncreaseMultiplierButton\nwait 1\nshow\nclick InfoOkButton\nwait 5\nshow";

	/// <summary>Ends a game of 5000 points and 200 credits whose last wave made 1234 points and 40 credits; the results show.</summary>
	static void GameOverResults()
	{
		TestKit.Play(GameOverTests.ToGame, TestKit.KnownDevice(name: "Me"));
		// 3766 before the wave and 1234 during it sum to 5000, so the multiplier acts only on the
		// 1234 points and 40 credits earned in the wave.
		MainGameController.Instance.Score = 3766;
		MainGameController.Instance.Credits = 160;
		TestKit.More(GameOverTests.StartWave);
		MainGameController.Instance.Score += 1234;
		MainGameController.Instance.Credits += 40;
		TestKit.More(GameOverTests.SelfDestruct + "click GameOverEndGameButton\nwait 8");
	}

	/// <summary>Each friend adds 0.03; the age is kept only when over 5.</summary>
	[Theory]
	[InlineData(30, "11 12", "1.06 x", "5074", "+74", 202, 30)]
	[InlineData(5, "11", "1.03 x", "5037", "+37", 201, 0)]
	public void InvitedFriendsRaiseTheMultiplierAndTheProfileIsSaved(int years, string friends, string multiplier, string total,
		string scoreBonus, int credits, int age)
	{
		GameOverResults();
		// Ten days past the birthday keeps the whole-year age at exactly years whatever today's
		// date is; the invariant culture keeps the date text out of the current culture's format.
		string birthday = DateTime.Now.AddYears(-years).AddDays(-10).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
		string output = TestKit.More("facebook friends " + friends + "\nfacebook account " + birthday + " female Ann Lee\n" + Invite);
		string[] screens = output.Split("> show");
		Assert.Contains("InfoTitleLabel: Increse Your Score Multiplier", screens[1]);
		Assert.Contains("Facebook: Login", screens[1]);
		Assert.Contains("Facebook: AppRequest 'Invite your Friends'", screens[1]);
		Assert.Contains("Facebook: API GET me?fields=birthday,gender,first_name,last_name", screens[1]);
		// Two friends give 1.06: 1234 × 0.06 = 74.04 shows +74 for 5074, and 40 × 0.06 = 2.4 adds
		// 2 credits for 202; one friend gives +37 and 1 credit, and an age of 5 is not over 5, so
		// 0 is saved.
		Assert.Contains("ResultsMultiplierValueLabel: " + multiplier, screens[2]);
		Assert.Contains("ResultsTotalValueLabel: " + total + "\n", screens[2]);
		Assert.Contains("ResultsScoreBonusValueLabel: " + scoreBonus + "\n", screens[2]);
		Assert.DoesNotContain("ResultsIncreaseMultiplierButton", screens[2]);
		Assert.Equal(credits, UserManager.Credits);
		Assert.Equal(age, UserManager.FacebookAge);
		Assert.Equal("female", UserManager.FacebookGender);
		Assert.Equal("Ann", UserManager.FacebookName);
		Assert.Equal("Lee", UserManager.FacebookSurname);
	}

	[Fact]
	public void UnderACommaCultureInvitedFriendsStillRaiseTheMultiplier()
	{
		GameOverResults();
		// A comma decimal separator must not reach the multiplier label or the total; the finally
		// block restores the invariant culture so later tests are not affected.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			string output = TestKit.More("facebook friends 11 12\n" + Invite);
			Assert.Contains("ResultsMultiplierValueLabel: 1.06 x", output);
			Assert.Contains("ResultsTotalValueLabel: 5074\n", output);
		}
		finally
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}
	}

	[Fact]
	public void CancelledLoginKeepsTheMultiplierAtOne()
	{
		GameOverResults();
		string output = TestKit.More("facebook cancel\n" + Invite);
		// A cancelled login stops before any invite, so the score and credits stay as they ended
		// and no profile is saved.
		Assert.Contains("User Cancelled Facebook Login", output);
		Assert.DoesNotContain("AppRequest", output);
		Assert.Contains("ResultsMultiplierValueLabel: 1.00 x", output);
		Assert.Contains("ResultsTotalValueLabel: 5000\n", output);
		Assert.Equal(200, UserManager.Credits);
		Assert.Null(UserManager.FacebookName);
	}

	[Fact]
	public void FriendsInvitedEarlierInTheGameAreLeftOutOfTheNextRequest()
	{
		TestKit.Play(GameOverTests.ToGame + GameOverTests.StartWave, TestKit.KnownDevice(name: "Me"));
		GameOverTests.ClearWave();
		// The first results invite two friends, and Next carries the same game into the second
		// wave.
		TestKit.More("wait 12\nfacebook friends 11 12\n" + Invite + "\nclick ResultsNextButton\nwait 2");
		GameOverTests.ClearWave();
		string output = TestKit.More("wait 12\nfacebook friends 11 12 13\n" + Invite);
		// Only the friend not yet invited in this game gets the request, yet all three count: 1 +
		// 3 × 0.03 shows 1.09.
		Assert.Contains("answer {\"request\":\"2\",\"to\":[\"13\"]}", output);
		Assert.Contains("ResultsMultiplierValueLabel: 1.09 x", output);
	}
}
