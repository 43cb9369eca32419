/*
 * Per-ad settings read from JSON: model tier, close delay in seconds, content kind, group and
 * locale.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using System;
	using UnityEngine;

	[Serializable]
	public sealed class ServerParams
	{
		public const int delayCloseSeconds = 5;
		public const string mainGroupName = "main";
		public ModelType model;
		public int delay = delayCloseSeconds;
		public AdContent content = AdContent.Uncnow;
		public string group;
		public string locale;

		public static ServerParams FromJson(string data)
		{
			ServerParams value = null;
			if (!string.IsNullOrEmpty(data))
			{
				try
				{
					value = JsonUtility.FromJson<ServerParams>(data);
				}
				catch (Exception e)
				{
					e.LogException(TargetAdManager.logTag + "LoadInterstitial server params");
				}
			}
			// Empty input, a parse exception or a null result all yield a default instance, so
			// callers never get null.
			if (value == null)
			{
				value = new ServerParams();
			}
			return value;
		}
	}
}
