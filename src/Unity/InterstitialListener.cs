/*
 * Bridges an InterstitialObject to one provider, chosen by the constructor; the rewarded one also
 * turns on completion handling. Request replaces any current ad and schedules loading for the next
 * frame, and the loaded flag set by the callbacks backs IsLoaded. Every callback goes to whichever
 * provider is set, with both successful loads and failures arriving through OnLoaded.
 */
namespace OBTAVEL.ADS.TargetAd.Unity
{
	using System;

	public class InterstitialListener : IInterstitialListener
	{
		public ServerParams settings;
		public bool handleComplete;

		private IInterstitialProvider providerInter;
		private IRewardedProvider providerRewarded;
		private InterstitialObject interstitial;
		private bool loaded;

		public InterstitialListener(IInterstitialProvider provider, ServerParams settings)
		{
			providerInter = provider;
			this.settings = settings;
			this.handleComplete = false;
		}

		public InterstitialListener(IRewardedProvider provider, ServerParams settings)
		{
			providerRewarded = provider;
			this.settings = settings;
			this.handleComplete = true;
		}

		public void Request()
		{
			Dispose();

			interstitial = new InterstitialObject(this, settings, handleComplete);
			NextFrameCall.Add(interstitial.Request);
		}

		public void Show()
		{
			try
			{
				interstitial.ShowInterstitial();
			}
			catch (Exception e)
			{
				e.LogException(TargetAdManager.logTag);
				OnAdClosed();
			}
		}

		public bool IsLoaded()
		{
			return interstitial != null && loaded;
		}

		public void Dispose()
		{
			if (interstitial != null)
			{
				// The field is cleared before disposal, so a call back into this listener during
				// it finds no current ad.
				InterstitialObject i = interstitial;
				interstitial = null;
				i.Dispose();
			}
			loaded = false;
		}

		public void OnAdClicked()
		{
			if (providerInter != null)
				providerInter.OnClicked();
			if (providerRewarded != null)
				providerRewarded.OnClicked();
		}

		public void OnAdClosed()
		{
			loaded = false;

			if (providerInter != null)
				providerInter.OnClosed();
			if (providerRewarded != null)
				providerRewarded.OnClosed();
		}

		public void OnAdFailedToLoad(int code)
		{
			loaded = false;
			if (providerInter != null)
				providerInter.OnLoaded(code);
			if (providerRewarded != null)
				providerRewarded.OnLoaded(code);
		}

		public void OnAdLoaded()
		{
			loaded = true;
			if (providerInter != null)
				providerInter.OnLoaded(TargetAdManager.CODE_OK);
			if (providerRewarded != null)
				providerRewarded.OnLoaded(TargetAdManager.CODE_OK);
		}

		public void OnAdOpened()
		{
			if (providerInter != null)
				providerInter.OnShown();
			if (providerRewarded != null)
				providerRewarded.OnShown();
		}

		public void OnVideoCompleted()
		{
			// Only rewarded providers hear of video completion.
			if (providerRewarded != null)
				providerRewarded.OnCompleted();
		}
	}
}
