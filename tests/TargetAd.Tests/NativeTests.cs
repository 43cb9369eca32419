/*
 * Tests the bridge to the Android adapter. Start registers the Unity factory, the native
 * interstitial and banner report their calls to the adapter, and apps reported as installed are
 * removed from the catalog, on Android only. Start's extra arguments are the installed app
 * aliases.
 */
namespace OBTAVEL.ADS.TargetAd.Tests
{
	using System.Linq;
	using com.psvplugins.ads;
	using OBTAVEL.ADS.TargetAd.Android;
	using OBTAVEL.ADS.TargetAd.Example;
	using UnityEngine;
	using Xunit;

	public class NativeTests : GameTest
	{
		[Fact]
		public void StartRegistersTheFactoryWithTheNativeAdapter()
		{
			Start();

			Assert.IsType<UnityAdFactory>(OBTAVELAdAdapter.factory);
		}

		[Fact]
		public void InterstitialAndRewardedReportToTheJavaAdapterAndSkipInstalledApps()
		{
			// Blocks is reported as installed, so the ads come from the next apps in the catalog.
			Start(null, "com.studio.blocks");
			var interstitial = Host.NativeInterstitial("{\"model\":0,\"content\":1}", false);
			var rewarded = Host.NativeInterstitial("{\"model\":0}", true);

			Assert.Equal(new[] { "onAdLoaded()", "onAdOpened()", "onAdClosed()" }, interstitial.calls);
			// The rewarded ad also reports the completed video before it closes.
			Assert.Equal(new[] { "onAdLoaded()", "onAdOpened()", "onVideoCompleted()", "onAdClosed()" }, rewarded.calls);
			AssertInOrder("filterInstalledApps: [0]", "com.studio.farm.jpg 200", "com.studio.racing.mp4 200");
			Assert.DoesNotContain("com.studio.blocks", Out);
		}

		[Fact]
		public void BannerSendsPngBytesAndItsRunnableOpensTheStore()
		{
			Start();
			var adapter = Host.NativeBanner("{\"model\":0}", true);

			// A single onAdLoaded call carries the click runnable, the title and three byte
			// payloads, the last one being 660 bytes.
			Assert.Matches(@"^onAdLoaded\(runnable, Block Tower, \d+ bytes, \d+ bytes, 660 bytes\)$", adapter.calls.Single());
			Assert.Contains("OpenURL market://details?id=com.studio.blocks", Out);
		}

		[Fact]
		public void InstalledAppFilterRemovesTheReportedAppsOnAndroidOnly()
		{
			Start(null, "a", "c");
			var list = new ContentData();
			list.data.AddRange(new[] { new CachedApp("a"), new CachedApp("b"), new CachedApp("c"), new CachedApp("d") });
			TargetAdManager.FilterInstalledApps(list);
			Assert.Equal(new[] { "b", "d" }, list.data.Select(a => a.alias));

			// On another platform the same filter leaves the list unchanged, so the re-added c
			// stays and the count is 3.
			Application.platform = RuntimePlatform.IPhonePlayer;
			list.data.Add(new CachedApp("c"));
			TargetAdManager.FilterInstalledApps(list);
			Assert.Equal(3, list.Count);
		}
	}
}
