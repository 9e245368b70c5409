// Stand-in for Unity 4's Time: simulated frames (no real waiting); deltaTime is scaled by timeScale and is
// fixedDeltaTime inside the fixed step; realtimeSinceStartup is the simulated unscaled time.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now, fixedNow, real, levelStart;
		internal static float dt = 1f / 30f, udt = 1f / 30f;
		internal static bool inFixed;

		public static float time { get { return (float)(inFixed ? fixedNow : now); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }

		internal static void Advance()
		{
			double step = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			udt = (float)step;
			dt = (float)(step * timeScale);
			real += step;
			now += step * timeScale;
			frameCount++;
		}

		internal static void Reset()
		{
			now = fixedNow = real = levelStart = 0;
			dt = udt = 1f / 30f;
			inFixed = false;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
