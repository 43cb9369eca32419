// Stand-in for the Java side on an Android device: the native mediation adapter class
// com.psvplugins.ads.OBTAVELAdAdapter and the apps installed on the device.
// The plug-in reaches it only through the stand-in AndroidJavaClass and AndroidJavaObject.
namespace com.psvplugins.ads
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>
	/// Keeps the plug-in's ad factory and knows the installed apps.
	/// </summary>
	public sealed class OBTAVELAdAdapter
	{
		/// <summary>The factory that the plug-in registered.</summary>
		public static AndroidJavaProxy factory;

		/// <summary>Aliases of the apps installed on the device.</summary>
		public static readonly List<string> installed = new List<string>();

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
	}
}
