/*
 * Proxy registered with the Java ad adapter so that native code can ask C# to build ads.
 * BuildInterstitial and BuildBanner each wrap the Java adapter in a listener, parse the JSON
 * server params (empty or bad JSON yields defaults) and schedule the ad object's Request for the
 * next frame. The static helpers call the Java class named by nativeClass directly.
 */
namespace OBTAVEL.ADS.TargetAd.Android
{
	using UnityEngine;

	public sealed class UnityAdFactory : AndroidJavaProxy
	{
		public const string nativeInterface = "com.psvplugins.ads.UnityAdFactory";
		public const string nativeClass = "com.psvplugins.ads.OBTAVELAdAdapter";

		public UnityAdFactory() : base(nativeInterface) { }

		public AndroidJavaProxy BuildInterstitial(AndroidJavaObject adapter, string serverParams, bool handleComplete)
		{
			InterstitialListener listener = new InterstitialListener(adapter);
			ServerParams param = ServerParams.FromJson(serverParams);

			InterstitialObject obj = new InterstitialObject(listener, param, handleComplete);
			// The returned proxy is how Java later shows or destroys this same ad.
			NextFrameCall.Add(obj.Request);

			return new NativeInterstitialListener(obj);
		}

		public void BuildBanner(AndroidJavaObject adapter, string serverParams)
		{
			BannerListener listener = new BannerListener(adapter);
			ServerParams param = ServerParams.FromJson(serverParams);

			BannerObject obj = new BannerObject(listener, param);
			NextFrameCall.Add(obj.Request);
		}

		public static void CreateNative()
		{
			using (AndroidJavaClass adapter = new AndroidJavaClass(nativeClass))
			{
				adapter.CallStatic("setAdFactory", new UnityAdFactory());
			}
		}

		public static int[] FilterInstalledApps(string listAlias)
		{
			using (AndroidJavaClass adapter = new AndroidJavaClass(nativeClass))
			{
				return adapter.CallStatic<int[]>("filterInstalledApps", listAlias);
			}
		}
	}
}
