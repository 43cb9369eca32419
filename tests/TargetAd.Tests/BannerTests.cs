/*
 * Checks banner loading end to end: each test starts the game, sometimes after editing its data
 * files, requests banners for one device JSON, and asserts log order or the load code.
 */
namespace OBTAVEL.ADS.TargetAd.Tests
{
	using System.IO;
	using OBTAVEL.ADS.TargetAd.Example;
	using Xunit;

	public class BannerTests : GameTest
	{
		private const string low = "{\"model\":0}";

		[Fact]
		public void LoadsTheAppAndOpensItsStoreLinkOnTap()
		{
			Start();
			Host.Banner(low, true);

			AssertInOrder("OnAdLoaded(Block Tower, icon 16x16, badge 8x8, image 660 bytes)", "state=Shown", "state=Click", "OpenURL market://details?id=com.studio.blocks&referrer=utm_source%3DOBTAVELTargetAd%26utm_medium%3DBanner");
			// The one tap counts a single hit on the third model of the first content entry.
			Assert.Equal(1, TargetAdManager.contentData[0].models[2].hits);
		}

		[Fact]
		public void NextBannerStartsAfterTheLastApp()
		{
			Start();
			Host.Banner(low, false);
			// Two requests in a row must move on to the following app rather than repeat the
			// first.
			Host.Banner(low, false);

			AssertInOrder("OnAdLoaded(Block Tower", "OnAdLoaded(Happy Farm");
		}

		[Fact]
		public void MissingImageSkipsToTheNextApp()
		{
			Start(Data(d => File.Delete(Path.Combine(d, "HomeVideoAd", "com.studio.blocks.jpg"))));
			Host.Banner(low, false);

			AssertInOrder("com.studio.blocks.jpg 404", "OnAdLoaded(Happy Farm");
		}

		[Fact]
		public void IconThatNeverLoadsGivesNoFill()
		{
			Start(Data(d => File.Delete(Path.Combine(d, "Scr", "icon.png"))));

			Assert.Equal(TargetAdManager.CODE_NO_FILL, Host.Banner(low, false).loaded);
		}

		[Fact]
		public void NoBannerModelForTheDeviceGivesNoFill()
		{
			Start(Data(d =>
			{
				var catalog = Path.Combine(d, "AdData", "OBTAVELAdTargetAndroid.json");
				// Renumbering content 0 to 1 and 3 to 2 in the catalog is what this test expects
				// to leave no banner model for the device.
				File.WriteAllText(catalog, File.ReadAllText(catalog).Replace("\"content\": 0", "\"content\": 1").Replace("\"content\": 3", "\"content\": 2"));
			}));
			var game = Host.Banner(low, false);

			Assert.Equal(TargetAdManager.CODE_NO_FILL, game.loaded);
		}
	}
}
