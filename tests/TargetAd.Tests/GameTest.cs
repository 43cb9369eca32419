[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace OBTAVEL.ADS.TargetAd.Tests
{
	using System;
	using System.IO;
	using OBTAVEL.ADS.TargetAd.Example;
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// Each test is a new game on a capable device: its own cache folder, an empty scene, the output
	/// captured, and the example's host serving the sample data or a changed copy of it.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		private readonly TextWriter console = Console.Out;
		private readonly StringWriter output = new StringWriter();
		protected readonly string cache = Directory.CreateTempSubdirectory("targetad").FullName;

		protected GameTest()
		{
			Console.SetOut(output);
		}

		protected static string SampleData
		{
			get { return Path.Combine(AppContext.BaseDirectory, "ServerData"); }
		}

		protected string Out
		{
			get { return output.ToString(); }
		}

		protected void Start(string data = null, params string[] installed)
		{
			Engine.Reset();
			TargetAdManager.contentData = null;
			SystemInfo.systemMemorySize = 4096;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Host.Start(data ?? SampleData, cache, installed);
		}

		/// <summary>A copy of the sample data, changed by change.</summary>
		protected string Data(Action<string> change)
		{
			var copy = Directory.CreateTempSubdirectory("targetad-data").FullName;
			foreach (var file in Directory.GetFiles(SampleData, "*", SearchOption.AllDirectories))
			{
				var target = Path.Combine(copy, Path.GetRelativePath(SampleData, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			change(copy);
			return copy;
		}

		protected ContentData Saved()
		{
			return JsonUtility.FromJson<ContentData>(File.ReadAllText(Path.Combine(cache, "OBTAVELTargetAdCacheData")));
		}

		/// <summary>Each text appears in the output after the one before it.</summary>
		protected void AssertInOrder(params string[] texts)
		{
			var at = 0;
			foreach (var text in texts)
			{
				var found = Out.IndexOf(text, at, StringComparison.Ordinal);
				Assert.True(found >= 0, "missing, in this order: " + text + "\n" + Out);
				at = found + text.Length;
			}
		}

		public void Dispose()
		{
			Console.SetOut(console);
			Directory.Delete(cache, true);
		}
	}
}
