/*
 * Callbacks an interstitial ad reports over its life, from load or load failure through open,
 * click, video completion and close.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using System;
	using UnityEngine;

	public interface IInterstitialListener : IDisposable
	{
		void OnAdLoaded();
		void OnAdFailedToLoad(int code);
		void OnAdClosed();
		void OnAdClicked();
		void OnAdOpened();
		void OnVideoCompleted();
	}
}
