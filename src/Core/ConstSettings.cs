namespace OBTAVEL
{
	using System;
	using UnityEngine;

	public enum AdType { Banner, Interstitial, RewardedVideo }

	public static class ConstSettings
	{
		/// <summary>
		/// The store page of the app with this alias, with UTM tags for the campaign. web gives the
		/// https page instead of the store app's own link.
		/// </summary>
		public static string GetUTMLink(string alias, string source, string campaign, AdType type, string locale, bool web)
		{
			var tags = "utm_source=" + source + "&utm_medium=" + type + "&utm_campaign=" + campaign + "&utm_content=" + locale;
			if (EditorOBTAVELSettings.GetTargetPlatform() == RuntimePlatform.IPhonePlayer)
			{
				return (web ? "https://apps.apple.com/app/" : "itms-apps://apps.apple.com/app/") + alias + "?" + tags;
			}
			return (web ? "https://play.google.com/store/apps/details?id=" : "market://details?id=") + alias + "&referrer=" + Uri.EscapeDataString(tags);
		}
	}
}
