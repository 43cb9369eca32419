// Stand-in for the Java side on an Android device: the native mediation adapter class
// com.psvplugins.ads.OBTAVELAdAdapter, its adapter objects, and the apps installed on the device.
// The plug-in reaches it only through the stand-in AndroidJavaClass and AndroidJavaObject.
namespace com.psvplugins.ads
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>
	/// The static side keeps the plug-in's ad factory and knows the installed apps; an instance is an
	/// adapter object that prints, and records, each call that it receives.
	/// </summary>
	public sealed class OBTAVELAdAdapter
	{
		/// <summary>The factory that the plug-in registered.</summary>
		public static AndroidJavaProxy factory;

		/// <summary>Aliases of the apps installed on the device.</summary>
		public static readonly List<string> installed = new List<string>();

		public readonly List<string> calls = new List<string>();

		/// <summary>The banner's tap action, from onAdLoaded.</summary>
		public AndroidJavaRunnable onClick;

		public static void setAdFactory(AndroidJavaProxy adFactory)
		{
			factory = adFactory;
			Console.WriteLine("OBTAVELAdAdapter.setAdFactory(" + adFactory.javaInterface + ")");
		}

		/// <summary>The indexes, in the newline-separated alias list, of the installed apps.</summary>
		public static int[] filterInstalledApps(string aliases)
		{
			var list = aliases.Split('\n');
			var found = Enumerable.Range(0, list.Length).Where(i => installed.Contains(list[i])).ToArray();
			Console.WriteLine("OBTAVELAdAdapter.filterInstalledApps: [" + string.Join(", ", found) + "]");
			return found;
		}

		public void onAdLoaded()
		{
			Record("onAdLoaded");
		}

		public void onAdLoaded(AndroidJavaRunnable click, string title, byte[] icon, byte[] installIcon, byte[] image)
		{
			onClick = click;
			Record("onAdLoaded", click, title, icon, installIcon, image);
		}

		public void onAdFailedToLoad(int code)
		{
			Record("onAdFailedToLoad", code);
		}

		public void onAdOpened()
		{
			Record("onAdOpened");
		}

		public void onAdClosed()
		{
			Record("onAdClosed");
		}

		public void onAdClicked()
		{
			Record("onAdClicked");
		}

		public void onVideoCompleted()
		{
			Record("onVideoCompleted");
		}

		private void Record(string method, params object[] args)
		{
			var line = method + "(" + string.Join(", ", args.Select(a => a is byte[] ? ((byte[])a).Length + " bytes" : a is AndroidJavaRunnable ? "runnable" : a)) + ")";
			calls.Add(line);
			Console.WriteLine("OBTAVELAdAdapter." + line);
		}
	}
}
