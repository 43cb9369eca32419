/*
 * Java-side handle for one interstitial. Native code calls Show and Destroy on this proxy, and
 * both are deferred to the next frame through NextFrameCall rather than run inside the Java call.
 */
namespace OBTAVEL.ADS.TargetAd.Android
{
	using UnityEngine;

	public sealed class NativeInterstitialListener : AndroidJavaProxy
	{
		public const string nativeInterface = "com.psvplugins.ads.UnityInterstitialHandler";
		private readonly InterstitialObject handler;

		public NativeInterstitialListener(InterstitialObject handler) : base(nativeInterface)
		{
			this.handler = handler;
		}
		public void Show()
		{
			NextFrameCall.Add(handler.ShowInterstitial);
		}

		public void Destroy()
		{
			NextFrameCall.Add(handler.Dispose);
		}
	}
}
