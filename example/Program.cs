/*
 * Reads the job and its options from the command line, starts the host with a data folder, a cache
 * folder per data folder and the installed apps, runs the one job, then disposes the server.
 */
namespace OBTAVEL.ADS.TargetAd.Example
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// dotnet run --project example -- JOB [SERVER_PARAMS_JSON] [--data DIR] [--installed a,b] [--click] [--skip]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string json = null;
			var data = Path.Combine(AppContext.BaseDirectory, "ServerData");
			var installed = new string[0];
			var flags = new HashSet<string>();
			// Starts at 1 because args[0] is the job; when several bare words are given, the last
			// one becomes the JSON.
			for (int i = 1; i < args.Length; i++)
			{
				// A trailing --data or --installed with no value after it falls through to the
				// flags branch.
				if (args[i] == "--data" && i + 1 < args.Length)
					data = Path.GetFullPath(args[++i]);
				else if (args[i] == "--installed" && i + 1 < args.Length)
					installed = args[++i].Split(',');
				else if (args[i].StartsWith("--"))
					flags.Add(args[i]);
				else
					json = args[i];
			}

			// The cache lasts between runs, one for each data folder.
			var cache = Path.Combine(Path.GetTempPath(), "TargetAdExample", Utils.Md5Sum(data).Substring(0, 8));
			Console.WriteLine("data " + data + ", cache " + cache);
			Host.Start(data, cache, installed);

			// With no arguments the job is empty, so the default branch prints the job list and
			// returns 2 before the server is disposed.
			switch (args.Length > 0 ? args[0] : string.Empty)
			{
				case "interstitial":
					Host.Interstitial(json, flags.Contains("--click"));
					break;
				case "rewarded":
					Host.Rewarded(json, flags.Contains("--skip"));
					break;
				case "banner":
					Host.Banner(json, flags.Contains("--click"));
					break;
				case "native-interstitial":
				case "native-rewarded":
					Host.NativeInterstitial(json, args[0] == "native-rewarded");
					break;
				case "native-banner":
					Host.NativeBanner(json, flags.Contains("--click"));
					break;
				case "delegates":
					Host.Delegates(json);
					break;
				default:
					Console.WriteLine("jobs: interstitial, rewarded, banner, native-interstitial, native-rewarded, native-banner, delegates");
					return 2;
			}
			Host.server.Dispose();
			return 0;
		}
	}
}
