/*
 * Tests the menu's version check. It fetches an update file over HTTP and shows a message window
 * when the file's currentVersion is newer than the running one. PlayWithUpdateFile serves a given
 * body from a free local port and points the game at it through the www argument. Version builds
 * the JSON that the check reads. The tests change only the version string, or send broken JSON.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class UpdateCheckTests
{
	/// <summary>Runs the menu with a local server answering every request with body.</summary>
	static string PlayWithUpdateFile(string body, string script)
	{
		// Binding to port 0 lets the system pick a free port. The listener is stopped at once so
		// the HttpListener can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		Task.Run(async () =>
		{
			// Answers requests until the listener is disposed at the end of the method, after Play
			// has returned.
			while (server.IsListening)
			{
				HttpListenerContext context = await server.GetContextAsync();
				// Only the update file's path gets the body; every other request gets an empty
				// response.
				byte[] bytes = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/augmentedasteroidsfiles/upgrade_android.txt" ? body : "");
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		});
		return TestKit.Play(script, www: "http://127.0.0.1:" + port);
	}

	static string Version(string version)
	{
		// Title, message and okURL are the fields the tests check on screen and in the OpenURL log
		// line.
		return "{\"currentVersion\":\"" + version + "\",\"message\":\"Get it now\",\"title\":\"New version\",\"canCancel\":true,"
			+ "\"okText\":\"Update\",\"cancelText\":\"Later\",\"okURL\":\"market://details?id=com.example.game\"}";
	}

	[Fact]
	public void NewerVersionShowsTheUpdateMessageAndOkOpensTheUrl()
	{
		string output = PlayWithUpdateFile(Version("1.0.1"), "wait 1\nshow\nclick InfoOkButton");
		Assert.Contains("InfoTitleLabel: New version", output);
		Assert.Contains("InfoTextLabel: Get it now", output);
		Assert.Contains("OpenURL: market://details?id=com.example.game", output);
	}

	[Theory]
	[InlineData("1.0")]
	[InlineData("0.9.9")]
	[InlineData("1-0-0")]
	public void OlderOrEqualVersionShowsNothing(string version)
	{
		// None of these versions is newer than the running one, so the message window never shows;
		// 1-0-0 uses dashes and no dots.
		Assert.DoesNotContain("Showing Message Window", PlayWithUpdateFile(Version(version), "wait 1"));
	}

	[Fact]
	public void LaterPartDecidesOnlyWhenEarlierPartsAreEqual()
	{
		// Parts are compared one at a time. 0.10.0 loses on its first part despite the large 10
		// after it, while 2.0 wins on its first part alone.
		Assert.DoesNotContain("Showing Message Window", PlayWithUpdateFile(Version("0.10.0"), "wait 1"));
		Assert.Contains("Showing Message Window", PlayWithUpdateFile(Version("2.0"), "wait 1"));
	}

	[Fact]
	public void BrokenFileIsLoggedAndTheMenuGoesOn()
	{
		// With truncated JSON, the parse error is logged, no window appears, and Start still
		// reaches the screen with HeaderTimeLabel.
		string output = PlayWithUpdateFile("{\"currentVersion\":", "wait 1\nclick StartButton\nwait 1\nshow");
		Assert.Contains("JSON Parse: unexpected end", output);
		Assert.DoesNotContain("Showing Message Window", output);
		Assert.Contains("HeaderTimeLabel", output);
	}
}
