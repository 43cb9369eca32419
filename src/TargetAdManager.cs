/*
 * Static hub for target ads. It registers the Android factory at startup, removes content entries
 * at the indexes the Java side returns, and loads the shared contentData. PrepareCache lets
 * several callers wait on a single download through doneCode. OnAppDataLoaded stores the result
 * and clears the pending loader, so a null result lets the next call start over.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using Android;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;

	public static class TargetAdManager
	{
		internal const string analyticsEvent = "OBTAVELTargetAd";
		internal const string logTag = "OBTAVEL Target Ads ";
		internal const string resourcesRoot = "HomeAds/";

		/// <summary>
		/// CODE_OK is -1 so that it cannot clash with the error codes.
		/// </summary>
		public const int CODE_OK = -1;
		public const int CODE_INTERNAL_ERROR = 0;
		public const int CODE_NETWORK_ERROR = 2;
		public const int CODE_NO_FILL = 3;

		public static ContentData contentData;
		private static LoadableContentData loadableContentData;

		[AwakeStatic(false)]
		public static void StaticAwake()
		{
			AwakeStatic.Done(typeof(TargetAdManager));
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					UnityAdFactory.CreateNative();
					break;
			}
		}

		public static void FilterInstalledApps(ContentData list)
		{
			StringBuilder aliasList = new StringBuilder();
			for (int i = 0; i < list.Count; i++)
			{
				// Each alias is followed by a newline, and the Java side answers with indexes into
				// this list.
				aliasList.Append(list[i].alias).Append('\n');
			}

			int[] lostAppIndexes;
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					lostAppIndexes = UnityAdFactory.FilterInstalledApps(aliasList.ToString());
					break;
				default:
					lostAppIndexes = new int[0];
					break;
			}

			// Removing from the last index back keeps the earlier indexes valid, provided the
			// returned indexes ascend; an index past the end is logged and skipped.
			for (int i = lostAppIndexes.Length - 1; i >= 0; i--)
			{
				if (lostAppIndexes[i] < list.Count)
				{
					list.RemoveAt(lostAppIndexes[i]);
				}
				else
				{
					Debug.LogError(logTag + "FilterInstalledApps bundle out of range " + lostAppIndexes[i] + " array " + aliasList.ToString());
				}
			}
		}
		public static void PrepareCache(string group, Action<int> onReady)
		{
			if (contentData == null)
			{
				if (loadableContentData == null)
				{
					loadableContentData = ContentData.LoadData(OnAppDataLoaded, group);
					if (loadableContentData == null)
					{
						onReady(CODE_OK);
					}
					else
					{
						loadableContentData.doneCode += onReady;
						CoroutineHandler.Start(loadableContentData, false);
					}
				}
				else
				{
					// A load is already running, so this caller waits on that same request.
					loadableContentData.doneCode += onReady;
				}
			}
			else
			{
				onReady(CODE_OK);
			}
		}

		private static void OnAppDataLoaded(ContentData data)
		{
			contentData = data;
			loadableContentData = null;
		}

		public static void AnalyticsLog(ModelType model, string type, string state)
		{
			AnalyticsManager.Log(analyticsEvent, new Dictionary<string, object>
				 {
					 { "model", model.ToString()},
					 { "ad", type },
					 { "state", state }
				 });
		}
	}
}
