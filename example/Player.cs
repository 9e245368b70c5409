using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The Unity player's part: starts the "Init" scene and runs a script of input, one command a line.
/// </summary>
public static class Player
{
	public static int Main(string[] args)
	{
		string script = null;
		Host.WwwBase = "http://127.0.0.1:9";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--device") Host.PlayerPrefsPath = Path.Combine(args[++i], "PlayerPrefs.json");
			else if (args[i] == "--server") Parse.ParseClient.StorePath = args[++i];
			else if (args[i] == "--www") Host.WwwBase = args[++i];
			else script = args[i];
		}
		Start();
		foreach (string line in script == null ? new string[0] : File.ReadAllLines(script))
		{
			if (Host.QuitRequested)
				break;
			Run(line);
		}
		return 0;
	}

	/// <summary>Sets the device up as the Unity player would and loads the first scene.</summary>
	public static void Start()
	{
		OnMainThread(StartOnMainThread);
	}

	static void StartOnMainThread()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Host.Layers = new Dictionary<string, int> { { "Default", 0 }, { "UI", 5 }, { "Enemy", 8 }, { "Friend", 9 } };
		Host.SceneBuilder = Scenes.Build;
		Host.LoadFirstScene("Init");
		Host.Frame();
	}

	/// <summary>Runs one script command.</summary>
	public static void Run(string line)
	{
		OnMainThread(() => RunOnMainThread(line));
	}

	/// <summary>
	/// Runs the frames with task continuations done at once on this thread, so that the callbacks
	/// of the services' finished tasks come in a fixed order.
	/// </summary>
	static void OnMainThread(Action action)
	{
		Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, Inline).Wait();
	}

	static readonly InlineScheduler Inline = new InlineScheduler();

	class InlineScheduler : TaskScheduler
	{
		protected override void QueueTask(Task task) { TryExecuteTask(task); }
		protected override bool TryExecuteTaskInline(Task task, bool queued) { return TryExecuteTask(task); }
		protected override IEnumerable<Task> GetScheduledTasks() { return new Task[0]; }
	}

	static void RunOnMainThread(string line)
	{
		int hash = line.IndexOf('#');
		string[] a = (hash < 0 ? line : line.Substring(0, hash)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
			return;
		Console.WriteLine("> " + string.Join(" ", a));
		switch (a[0])
		{
			case "wait": Host.Run(Number(a[1])); return;
			case "show": Show(); return;
			case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); break;
			case "click": Send(a[1], "OnClick", null); break;
			case "press": Send(a[1], "OnPress", true); break;
			case "release": Send(a[1], "OnPress", false); break;
			case "drag": Send(a[1], "OnDrag", new Vector2(Number(a[2]), Number(a[3]))); break;
			case "type": Type(a[1], string.Join(" ", a.Skip(2))); break;
			case "cameras": Cameras(a[1]); return;
			case "marker": ImageTargetBehaviour.SetMarker(a[1] == "seen"); break;
			case "facebook": Facebook(a); return;
			case "rate": UniRate.RunAnswer = a[1]; return;
			default: Console.WriteLine("unknown command: " + a[0]); return;
		}
		Host.Frame();
	}

	static void Cameras(string which)
	{
		Host.WebCamDevices = new List<WebCamDevice>();
		if (which != "none")
			Host.WebCamDevices.Add(new WebCamDevice("Camera 0", which == "front"));
	}

	/// <summary>What the player picks in the Facebook dialogs from now on.</summary>
	static void Facebook(string[] a)
	{
		global::Facebook.FBRun.Cancel = a[1] == "cancel";
		if (a[1] == "friends")
			global::Facebook.FBRun.Friends = a.Skip(2).ToList();
		if (a[1] == "account")
		{
			global::Facebook.FBRun.Birthday = a[2];
			global::Facebook.FBRun.Gender = a[3];
			global::Facebook.FBRun.FirstName = a[4];
			global::Facebook.FBRun.LastName = a[5];
		}
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>The active object whose path ends in name; the newest when several do.</summary>
	public static GameObject Find(string name)
	{
		return Host.AllObjects().LastOrDefault(go => go.activeInHierarchy
			&& (go.name == name || Host.PathOf(go).EndsWith("/" + name)));
	}

	/// <summary>
	/// Sends an NGUI input event. While a loader, message or error is up on the loader panel, its
	/// full-screen collider catches input meant for what lies under it.
	/// </summary>
	static void Send(string name, string message, object arg)
	{
		GameObject go = Find(name);
		if (go == null)
		{
			Console.WriteLine("no active object " + name);
			return;
		}
		if (Blocked(go))
		{
			Console.WriteLine(name + " is covered");
			return;
		}
		if (arg == null)
			go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		else
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	static bool Blocked(GameObject go)
	{
		if (MenuManager.Instance == null)
			return false;
		UIPanel panel = (UIPanel)SceneKit.Get(MenuManager.Instance, "_loaderPanel");
		if (panel == null || Host.PathOf(go).StartsWith(Host.PathOf(panel.gameObject) + "/"))
			return false;
		foreach (Transform child in panel.transform)
		{
			if (child.gameObject.activeSelf)
				return true;
		}
		return false;
	}

	static void Type(string name, string text)
	{
		GameObject go = Find(name);
		UIInput input = go == null ? null : go.GetComponentInChildren<UIInput>();
		if (input == null)
		{
			Console.WriteLine("no input " + name);
			return;
		}
		input.isSelected = true;
		input.value = text;
		input.isSelected = false;
	}

	/// <summary>Prints the screen: every active label's path and text.</summary>
	public static void Show()
	{
		foreach (GameObject go in Host.AllObjects())
		{
			UILabel label = go.activeInHierarchy ? go.GetComponent<UILabel>() : null;
			if (label != null && label.enabled && label.finalAlpha > 0f)
				Console.WriteLine("  " + Host.PathOf(go) + ": " + (label.text ?? "").Replace("\n", "\\n"));
		}
	}
}
