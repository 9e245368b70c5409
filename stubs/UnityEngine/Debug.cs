// Stand-in for Unity 4's Debug and LogType: messages go to Host.LogPrinter (default: stdout with the simulated
// time) and to the handler registered with Application.RegisterLogCallback (main thread) or ...Threaded (others). DrawLine/DrawRay draw nothing.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		[ThreadStatic] static bool _inCallback;
		internal static int mainThread = Environment.CurrentManagedThreadId;

		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(Text(message), null, LogType.Log); }
		/// <summary>
		/// The context is dropped here, while Unity uses it to select the object when the message
		/// is clicked in the editor console; the other context overloads below do the same.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(Text(message), null, LogType.Warning); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(Text(message), null, LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static void Write(string message, string stackTrace, LogType type)
		{
			Application.LogCallback a = Application.logCallback, b = Application.logCallbackThreaded;
			if (stackTrace == null)
				stackTrace = a == null && b == null ? "" : string.Join("\n", Environment.StackTrace.Split('\n')
					.SkipWhile(l => l.Contains("System.Environment") || l.Contains("UnityEngine.Debug.")).Select(l => l.TrimEnd('\r')));
			(Host.LogPrinter ?? Print)(message, stackTrace, type);
			if (_inCallback) return;
			_inCallback = true;
			try
			{
				// The plain handler hears the main thread, the threaded one every other thread.
				(Environment.CurrentManagedThreadId == mainThread ? a : b)?.Invoke(message, stackTrace, type);
			}
			catch (Exception e) { LogException(e); }
			finally { _inCallback = false; }
		}

		static void Print(string message, string stackTrace, LogType type)
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.00}] {1}: {2}", Time.realtimeSinceStartup, type, message)
				+ (type == LogType.Exception && stackTrace != "" ? "\n" + stackTrace : ""));
		}
	}
}
