// Stand-in only (no Unity counterpart): the hooks the example player and the tests use to drive the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		public static Action<string> SceneBuilder;
		public static bool QuitRequested;
		public static string PlayerPrefsPath;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string WwwBase;
		public static List<WebCamDevice> WebCamDevices = new List<WebCamDevice> { new WebCamDevice("Camera 0", false), new WebCamDevice("Camera 1", true) };
		public static Dictionary<string, int> Layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 } };
		public static Action<string, string, LogType> LogPrinter;

		public static void LoadFirstScene(string name) { Debug.mainThread = System.Environment.CurrentManagedThreadId; Engine.Load(name, false); }
		public static void Frame() { Engine.Frame(); }

		public static void Run(float seconds)
		{
			// The 1e-6 slack ends the loop when rounding leaves the clock a hair short of the
			// target, so no extra frame runs.
			double end = Time.real + seconds - 1e-6;
			while (!QuitRequested && Time.real < end) Engine.Frame();
		}

		public static void PressKey(KeyCode key) { Input.queued.Add(key); }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void Reset() { Engine.Reset(); }
		public static IEnumerable<GameObject> AllObjects() { return Engine.objects.Where(g => !g.destroyed).ToArray(); }
		public static string PathOf(GameObject go) { Transform p = go.transform.p; return p is null ? go.name : PathOf(p.go) + "/" + go.name; }
	}
}
