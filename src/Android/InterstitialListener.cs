/*
 * Forwards each interstitial lifecycle callback to the Java adapter object by calling the adapter
 * method of the same name in lower camel case. The listener keeps no state of its own.
 */
namespace OBTAVEL.ADS.TargetAd.Android
{
	using UnityEngine;

	public sealed class InterstitialListener : IInterstitialListener
	{
		private readonly AndroidJavaObject adapter;

		public InterstitialListener(AndroidJavaObject adapter)
		{
			this.adapter = adapter;
		}

		/// <summary>
		/// Releases the Java reference held since construction; the adapter field itself is not
		/// cleared.
		/// </summary>
		public void Dispose()
		{
			if (adapter != null)
				adapter.Dispose();
		}

		public void OnAdClicked()
		{
			adapter.Call("onAdClicked");
		}

		public void OnAdClosed()
		{
			adapter.Call("onAdClosed");
		}

		public void OnAdFailedToLoad(int code)
		{
			adapter.Call("onAdFailedToLoad", code);
		}

		public void OnAdLoaded()
		{
			adapter.Call("onAdLoaded");
		}

		public void OnAdOpened()
		{
			adapter.Call("onAdOpened");
		}

		public void OnVideoCompleted()
		{
			adapter.Call("onVideoCompleted");
		}
	}
}
