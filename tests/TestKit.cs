using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in this process as the example player does, on a fresh engine and fresh statics.
/// </summary>
public static class TestKit
{
	public static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// A device that has started the game once (so Start leads to the main menu), against the server
	/// when one is given, with that screen name and a score when given.
	/// </summary>
	public static string KnownDevice(string server = null, string name = null, int score = 0)
	{
		string device = NewDir();
		Play("wait 1", device, server);
		if (name != null)
			UserManager.ScreenName = name;
		if (score > 0)
			UserManager.NewScoreAchieved(score);
		return device;
	}

	static Dictionary<FieldInfo, object> _initialStatics;
	static List<object> _emptyCollections = new List<object>();

	/// <summary>A copy of a static's value, so that what a run adds to a collection stays out of the next run.</summary>
	static object Copy(object value)
	{
		if (value is Array array)
			return array.Clone();
		if (value is IList || value is IDictionary)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	/// <summary>Drops every object and every static a run left behind, as a new process would.</summary>
	public static void Fresh(string device = null, string server = null, string www = null)
	{
		Host.Reset();
		if (_initialStatics == null)
		{
			_initialStatics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(UserManager).Assembly.GetTypes())
			{
				if (t.IsGenericTypeDefinition || t.Name.Contains("<"))
					continue;
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(null);
					if (!f.IsLiteral && !f.IsInitOnly)
						_initialStatics[f] = Copy(value);
					else if (f.IsInitOnly && value is IEnumerable items && !items.GetEnumerator().MoveNext() && value.GetType().GetMethod("Clear", Type.EmptyTypes) != null)
						_emptyCollections.Add(value);
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> initial in _initialStatics)
			initial.Key.SetValue(null, Copy(initial.Value));
		foreach (object collection in _emptyCollections)
			collection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
		Host.PlayerPrefsPath = device == null ? null : Path.Combine(device, "PlayerPrefs.json");
		Host.Reset();
		Host.WwwBase = www ?? "http://127.0.0.1:9";
		UnityEngine.Random.seed = 1;
		Parse.ParseClient.StorePath = server;
	}

	/// <summary>Starts at "Init" and runs the script; returns what the run printed.</summary>
	public static string Play(string script, string device = null, string server = null, string www = null, Action before = null)
	{
		Fresh(device ?? NewDir(), server, www);
		before?.Invoke();
		return Capture(() => { Player.Start(); Continue(script); });
	}

	/// <summary>Runs more of the script in the current run; returns what it printed.</summary>
	public static string More(string script)
	{
		return Capture(() => Continue(script));
	}

	static void Continue(string script)
	{
		foreach (string line in script.Split('\n'))
		{
			if (!Host.QuitRequested)
				Player.Run(line);
		}
	}

	static string Capture(Action run)
	{
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(stdout);
		}
		return output.ToString();
	}
}
