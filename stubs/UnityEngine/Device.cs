// Stand-in for Unity 4's Screen, QualitySettings and SystemInfo on a fixed, plausible Android handheld.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		/// <summary>
		/// Setting the orientation changes only this value, while on a Unity device a switch
		/// between portrait and landscape also swaps Screen.width and Screen.height. Here they stay
		/// 1280 by 720.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class QualitySettings
	{
		static int _level = 2;

		public static float shadowDistance { get; set; } = 150f;
		public static int GetQualityLevel() { return _level; }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			_level = index;
			// This log line is extra, since Unity's SetQualityLevel prints nothing. Here
			// applyExpensiveChanges is ignored, and the index is stored as given, with no range
			// check.
			Debug.Log("QualitySettings.SetQualityLevel(" + index + ")");
		}

		internal static void Reset() { _level = 2; shadowDistance = 150f; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Handheld SH-1"; } }
		public static string deviceName { get { return "stand-in-handheld"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }
		public static int processorCount { get { return 4; } }
		public static int systemMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
		public static int graphicsMemorySize { get { return 256; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int maxTextureSize { get { return 4096; } }
		public static int supportedRenderTargetCount { get { return 1; } }
		public static bool supportsAccelerometer { get { return true; } }
		public static bool supportsGyroscope { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsRenderTextures { get { return true; } }
	}
}
