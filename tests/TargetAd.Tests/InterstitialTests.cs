/*
 * Tests one full interstitial in a new game: the events, the countdown, the title, the install
 * panel, the close, and the hit used up in the saved cache. They also check the store link opened
 * by an install tap and how HTML entities in titles are decoded.
 */
namespace OBTAVEL.ADS.TargetAd.Tests
{
	using OBTAVEL.ADS.TargetAd.Example;
	using UnityEngine;
	using Xunit;

	public class InterstitialTests : GameTest
	{
		private const string staticLow = "{\"model\":0,\"content\":1}";

		[Fact]
		public void ShowsTheAppWithCountdownAndInstallPanelThenCloses()
		{
			Start();
			var game = Host.Interstitial(staticLow, false);

			Assert.True(game.closed);
			// The countdown starts at 5, the default delay of the server parameters.
			AssertInOrder("OnLoaded(-1)", "state=Shown", "OnShown", "Text \"5\"", "Text \"Block Tower\"", "Tap CloseBtn", "OnClosed");
			Assert.Equal(2, Saved()[0].models[0].hits);
			// Once the ad has closed, the sleep timeout is back to the system setting.
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
		}

		[Fact]
		public void InstallTapOpensTheStoreLinkAndCloses()
		{
			Start();
			Host.Interstitial(staticLow, true);

			// The referrer is URL-encoded and names the ad format and the model type.
			AssertInOrder("state=Click", "OnClicked", "OpenURL market://details?id=com.studio.blocks&referrer=utm_source%3DOBTAVELTargetAd%26utm_medium%3DInterstitial%26utm_campaign%3Dobtavel_cpm_Low", "OnClosed");
		}

		[Fact]
		public void TitleKeepsAnEntityMarkerWithoutSemicolon()
		{
			// Without a closing semicolon the entity is left as it is.
			Assert.Equal("Farm &#38 Friends", FTPAppContent.UnencodeHtml("Farm &#38 Friends"));
		}
	}
}
