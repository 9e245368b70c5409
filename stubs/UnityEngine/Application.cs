// Stand-in for Unity 4's Application on an Android device: scene loads through Host.SceneBuilder (done at the end
// of the frame), log callbacks, frame rate, platform facts, OpenURL (logged) and Quit (sets Host.QuitRequested).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown, Hungarian = 18
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback, logCallbackThreaded;

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { logCallbackThreaded = handler; }

		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// Fixed values here, whatever the device; Unity reports the actual platform and the
		/// device's language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool genuineCheckAvailable { get { return false; } }
		/// <summary>
		/// Always false here, while Unity gives true for an unaltered build.
		/// </summary>
		public static bool genuine { get { return false; } }
		public static bool isEditor { get { return false; } }

		public static void LoadLevel(string name) { Engine.Queue(name, false, null); }
		public static void LoadLevelAdditive(string name) { Engine.Queue(name, true, null); }

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var op = new AsyncOperation();
			Engine.Queue(levelName, false, op);
			return op;
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit()
		{
			Host.QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		internal static void Reset()
		{
			logCallback = logCallbackThreaded = null;
			targetFrameRate = -1;
			loadedLevelName = "";
		}
	}
}
