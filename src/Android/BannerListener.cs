/*
 * Forwards banner results to a Java adapter object by calling its method of the same name. Sprites
 * are encoded to PNG bytes, and the click action is wrapped so Java can run it.
 */
namespace OBTAVEL.ADS.TargetAd.Android
{
	using System;
	using UnityEngine;

	public sealed class BannerListener : IBannerListener
	{
		private readonly AndroidJavaObject adapter;

		public BannerListener(AndroidJavaObject adapter)
		{
			this.adapter = adapter;
		}

		public void Dispose()
		{
			if (adapter != null)
				adapter.Dispose();
		}

		public void OnAdFailedToLoad(int code)
		{
			adapter.Call("onAdFailedToLoad", code);
		}

		public void OnAdLoaded(Action OnClick, string appName, Sprite appIcon, Sprite installIcon, byte[] backgroundImage)
		{
			byte[] icon = Texture2DUtils.EncodeToPNG(appIcon.texture);
			byte[] action;
			try
			{
				action = Texture2DUtils.EncodeToPNG(installIcon.texture);
			}
			catch (Exception e)
			{
				e.LogException("Banner Install Icon");
				// If the install icon fails to encode, the banner still loads, and the Java side
				// gets an empty array in its place.
				action = new byte[0];
			}

			adapter.Call("onAdLoaded", new AndroidJavaRunnable(OnClick), appName, icon, action, backgroundImage);
		}
	}
}
