/*
 * Test listener that turns each interstitial callback into an optional Action field; a callback
 * whose field is unset does nothing.
 */
namespace OBTAVEL.ADS.TargetAd.Dummy
{
	using System;

	public sealed class InterstitialListener : IInterstitialListener
	{
		public Action OnOpen;
		public Action OnClosed;
		public Action OnClick;
		public Action OnLoaded;
		public Action OnLoadedFailed;
		public Action OnRewarded;

		public void Dispose()
		{
		}

		public void OnAdClicked()
		{
			if (OnClick != null)
				OnClick();
		}

		public void OnAdClosed()
		{
			if (OnClosed != null)
				OnClosed();
		}

		/// <summary>
		/// The error code is dropped, so subscribers only learn that loading failed.
		/// </summary>
		public void OnAdFailedToLoad(int code)
		{
			if (OnLoadedFailed != null)
				OnLoadedFailed();
		}

		public void OnAdLoaded()
		{
			if (OnLoaded != null)
				OnLoaded();
		}

		public void OnAdOpened()
		{
			if (OnOpen != null)
				OnOpen();
		}

		/// <summary>
		/// Video completion is reported as OnRewarded.
		/// </summary>
		public void OnVideoCompleted()
		{
			if (OnRewarded != null)
				OnRewarded();
		}
	}
}
