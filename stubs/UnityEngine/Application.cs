// Stand-in for Unity's Application, SystemInfo, Screen, SleepTimeout, Time and Debug. The fields
// that Unity reads from the device are settings here, which the host may change.
namespace UnityEngine
{
	using System;
	using System.IO;

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string temporaryCachePath = Path.Combine(Path.GetTempPath(), "UnityTemporaryCache");
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		/// <summary>There is no browser or store here: the link goes to the log.</summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}
	}

	/// <summary>A capable device by default.</summary>
	public static class SystemInfo
	{
		public static int systemMemorySize = 4096;
		public static int graphicsMemorySize = 2048;
		public static int maxCubemapSize = 16384;
	}

	/// <summary>A portrait phone screen by default.</summary>
	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>The simulated clock, moved by Engine.Frame; there is no time scale.</summary>
	public static class Time
	{
		private static long microseconds;

		internal static double now
		{
			get { return microseconds / 1e6; }
		}

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime
		{
			get { return deltaTime; }
		}

		public static float time
		{
			get { return (float)now; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)now; }
		}

		internal static void Advance(float step)
		{
			deltaTime = step;
			microseconds += (long)Math.Round(step * 1e6);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}
}
