/*
 * Checks the leaderboard window against store directories built with TestKit.KnownDevice, one user
 * per call with a screen name and a score. Rows turns the last printed screen into rank and name
 * strings so that tests compare whole tables: today's and all-time tables, a long table cut around
 * the local player, and loading without a login or without data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
	const string OpenLeaderboard = "wait 1\nclick StartButton\nwait 1\nclick MenuLeaderboardButton\nwait 1\n";

	/// <summary>The rows of the screen printed last: rank, name and score.</summary>
	static string[] Rows(string output)
	{
		string screen = output.Split("> show").Last();
		// Row objects carry a four-digit prefix and then the player's name; a row with an empty
		// rank reads as a space followed by the name, as the dotted row does.
		return Regex.Matches(screen, @"(\d{4})ToplistItem([^/]*)/RankLabel: (\S*)").Select(m => m.Groups[3].Value + " " + m.Groups[2].Value).ToArray();
	}

	[Fact]
	public void TodayAndAllTimeTablesAreRankedWithTheLocalPlayerMarked()
	{
		string server = TestKit.NewDir();
		TestKit.KnownDevice(server, "Ann", 300);
		TestKit.KnownDevice(server, "Bob", 100);
		TestKit.KnownDevice(server, "Old", 400);
		// Old last played two days ago, so only the all-time table has Old.
		string users = Path.Combine(server, "_User.json");
		string twoDaysAgo = DateTime.UtcNow.AddDays(-2).ToString("o");
		File.WriteAllText(users, Regex.Replace(File.ReadAllText(users),
			"(\"screenName\": \"Old\"[^}]*?\"updatedAt\": \\{\\s*\"__type\": \"Date\",\\s*\"iso\": \")[^\"]*", "${1}" + twoDaysAgo, RegexOptions.Singleline));
		string device = TestKit.KnownDevice(server, "Me", 200);

		string output = TestKit.Play(OpenLeaderboard + "show\nclick ToplistSwitchBoardButton\nwait 1\nshow", device, server);
		string[] screens = output.Split("> show");
		Assert.Contains("ToplistTitle: Today's High Scores", screens[1]);
		// Today's table leaves out the entry moved back, so the local player's 200 ranks 2nd; the
		// all-time table puts its 400 on top.
		Assert.Equal(new[] { "1 Ann", "2 Me", "3 Bob" }, Rows(screens[1]));
		Assert.Contains("ToplistTitle: All-Time High Scores", screens[2]);
		Assert.Equal(new[] { "1 Old", "2 Ann", "3 Me", "4 Bob" }, Rows(screens[2]));
		ToplistItemViewMediator me = UnityEngine.Object.FindObjectsOfType<ToplistItemViewMediator>().Single(t => t.Data._screenName == "Me");
		// The local player's row shows the name in green.
		Assert.Equal(Color.green, ((UILabel)SceneKit.Get(me, "_screenNameLabel")).color);
	}

	[Fact]
	public void WithoutDataTheNotAvailableLabelShows()
	{
		string output = TestKit.Play(OpenLeaderboard + "show", TestKit.KnownDevice());
		Assert.Contains("ToplistDataNotAvailableLabel: Data not available", output);
		Assert.Empty(Rows(output));
	}

	[Fact]
	public void LongTableSkipsToTheLocalPlayerWithADottedRow()
	{
		string server = TestKit.NewDir();
		// Forty players score 999 down to 960, so the local player's 10 ranks 41st.
		for (int i = 1; i <= 40; i++)
			TestKit.KnownDevice(server, "P" + i, 1000 - i);
		string device = TestKit.KnownDevice(server, "Me", 10);
		string[] rows = Rows(TestKit.Play(OpenLeaderboard + "show", device, server));
		Assert.Equal("1 P1", rows[0]);
		Assert.Equal("15 P15", rows[14]);
		Assert.Equal(" ......", rows[15]);
		Assert.Equal("26 P26", rows[16]);
		Assert.Equal("41 Me", rows.Last());
		// 32 rows: the top 15, the dotted row, then the 16 ranks from 26 to the local player at
		// 41.
		Assert.Equal(32, rows.Length);
	}

	[Fact]
	public void WithoutTheLocalPlayerAShortTableShowsEveryRow()
	{
		string server = TestKit.NewDir();
		for (int i = 1; i <= 20; i++)
			TestKit.KnownDevice(server, "P" + i, 1000 - i);
		// A device made without a score is not in the table, so all 20 rows show with no cut.
		string[] rows = Rows(TestKit.Play(OpenLeaderboard + "show", TestKit.KnownDevice(server, "Me"), server));
		Assert.Equal(Enumerable.Range(1, 20).Select(r => r + " P" + r), rows);
	}

	[Fact]
	public void TablesLoadWhenTheLoginFails()
	{
		string server = TestKit.NewDir();
		TestKit.KnownDevice(server, "Ann", 300);
		// The local device belongs to another store, so its login fails, yet the tables still load
		// from the given store.
		string device = TestKit.KnownDevice(TestKit.NewDir(), "Me", 200);
		string output = TestKit.Play(OpenLeaderboard + "show", device, server);
		Assert.Contains("Parse Login failed!", output);
		Assert.Equal(new[] { "1 Ann" }, Rows(output));
	}

	[Fact]
	public void LocalPlayerNearTheTopGetsTheRowsAfterThem()
	{
		string server = TestKit.NewDir();
		for (int i = 1; i <= 20; i++)
			TestKit.KnownDevice(server, "P" + i, 1000 - 2 * i);
		string device = TestKit.KnownDevice(server, "Me", 991);
		string[] rows = Rows(TestKit.Play(OpenLeaderboard + "show", device, server));
		Assert.Equal("5 Me", rows[4]);
		Assert.Equal("19 P18", rows.Last());
		Assert.DoesNotContain(" ......", rows);
	}
}
