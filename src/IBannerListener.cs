/*
 * Contract for banner results: either a loaded banner with its click action, app name and images,
 * or a failure code.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using UnityEngine;
	using System;

	public interface IBannerListener
	{
		void OnAdLoaded(Action OnClick, string appName, Sprite appIcon, Sprite installIcon, byte[] backgroundImage);

		void OnAdFailedToLoad(int code);
	}
}
