/*
 * Fetches the JSON ad content list for the current platform and group, then hands it to the
 * complete event and afterwards to doneCode. The request starts in the constructor, and the object
 * is polled as an IEnumerator until MoveNext returns false. On success the list is filtered
 * against the Java app check, cached media of dropped entries is deleted, and the list is stamped
 * with today's date and the group. A network error reports null with CODE_NETWORK_ERROR, while a
 * parse failure falls back to the previous data.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.Networking;

	public sealed class LoadableContentData : IEnumerator
	{
		private UnityWebRequest webRequest;
		private UnityWebRequestAsyncOperation operation;
		private ContentData obsoletedData;
		private readonly string group;
		private const string ftpRoot = "https://content.example/AdData/";
		private const string fileName = "OBTAVELAdTarget";

		public event Action<ContentData> complete;
		public event Action<int> doneCode;

		public LoadableContentData(Action<ContentData> complete, ContentData obsoletedData, string group)
		{
			this.complete = complete;
			this.obsoletedData = obsoletedData;
			this.group = group;

			string targetName = string.Empty;
			// Any other platform leaves the platform part of the file name empty.
			switch (EditorOBTAVELSettings.GetTargetPlatform())
			{
				case RuntimePlatform.Android:
				case RuntimePlatform.WindowsEditor:
					targetName = "Android";
					break;
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.OSXEditor:
					targetName = "IOS";
					break;
			}

			// For example, Android and group "main" give
			// ".../AdData/OBTAVELAdTargetAndroidmain.json".
			string url = string.Concat(ftpRoot, fileName, targetName, group, ".json");
			webRequest = UnityWebRequest.Get(url);
			operation = webRequest.SendWebRequest();
		}

		public object Current
		{
			get { return null; }
		}

		/// <returns>True if the enumeration should continue.</returns>
		public bool MoveNext()
		{
			if (operation.isDone)
			{
				bool isError = webRequest.responseCode == 404;
				if (isError || webRequest.isNetworkError || webRequest.isHttpError)
				{
					Debug.LogWarning(TargetAdManager.logTag +
										"data: " + webRequest.error +
										"|Code:" + webRequest.responseCode + '\n' +
										webRequest.url);
					// complete always fires before doneCode, so code waiting on doneCode can
					// already read what complete stored.
					if (complete != null)
						complete(null);
					if (doneCode != null)
						doneCode(TargetAdManager.CODE_NETWORK_ERROR);
				}
				else
				{
					ContentData data = null;
					try
					{
						string serverData = webRequest.downloadHandler.text;
						data = JsonUtility.FromJson<ContentData>(serverData);
						TargetAdManager.FilterInstalledApps(data);
					}
					catch (Exception e)
					{
						e.LogException(TargetAdManager.logTag + "read data");
					}
					if (data != null)
					{
						if (obsoletedData != null)
						{
							// The cached image and video are deleted for every old entry whose
							// alias is missing from the new list; for example, old aliases a and b
							// against new a and c delete the media of b. Filtering ran first, so
							// entries it removed also count as missing.
							for (int i = 0; i < obsoletedData.Count; i++)
							{
								string alias = obsoletedData[i].alias;
								bool remove = true;
								for (int j = 0; j < data.Count; j++)
								{
									if (alias == data[j].alias)
									{
										remove = false;
										break;
									}
								}
								if (remove)
								{
									obsoletedData[i].DeleteImage();
									obsoletedData[i].DeleteVideo();
								}
							}
						}
						data.createDate = DateTime.Today.ToBinary();
						data.SetGroup(group);
					}
					else if (obsoletedData != null)
					{
						data = obsoletedData;
						data.createDate = DateTime.Today.ToBinary();
						data.SetGroup(group);
					}

					if (complete != null)
						complete(data);
					// CODE_OK is reported even when data ended up null because parsing failed and
					// there was no previous data.
					if (doneCode != null)
						doneCode(TargetAdManager.CODE_OK);
				}
				operation = null;
				webRequest.Dispose();
				return false;
			}
			return true;
		}

		/// <summary>
		/// IEnumerator.Reset
		/// </summary>
		public void Reset() { }
	}
}
