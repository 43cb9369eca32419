/*
 * Tests how the ad catalog is cached, refreshed and rotated. Each test calls Start from GameTest
 * to begin a new game on the same per-test cache folder, and can serve a changed copy of the
 * sample data made by Data. It then drives ads through the example Host and checks the captured
 * console output, the saved cache file or TargetAdManager.contentData. Start clears contentData
 * but leaves the cache folder alone, so a second Start in one test sees what the first one saved.
 */
namespace OBTAVEL.ADS.TargetAd.Tests
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text.RegularExpressions;
	using OBTAVEL.ADS.TargetAd.Example;
	using UnityEngine;
	using Xunit;

	public class CatalogTests : GameTest
	{
		/// <summary>
		/// Server parameters shared by several tests: model 0 with content 1.
		/// </summary>
		private const string staticLow = "{\"model\":0,\"content\":1}";
		/// <summary>
		/// The line the host prints when it serves the catalog with status 200. It is used as a
		/// regex pattern, so its dots match any character.
		/// </summary>
		private const string catalogRequest = "Server /AdData/OBTAVELAdTargetAndroid.json 200";

		[Fact]
		public void CatalogSavedTodayIsUsedAgainWithoutARequest()
		{
			// Both Starts share the cache folder, so the second game finds today's saved catalog.
			// The assertions then expect one catalog request for two shown ads.
			Start();
			Host.Interstitial(staticLow, false);
			Start();
			Host.Interstitial(staticLow, false);

			Assert.Single(Regex.Matches(Out, catalogRequest));
			Assert.Equal(2, Regex.Matches(Out, "OnClosed").Count);
		}

		[Fact]
		public void CatalogOfAnotherDayIsRefreshedAndDroppedAppsLoseTheirFiles()
		{
			Start();
			// A creation date of yesterday, stored with ToBinary, makes the saved catalog out of
			// date on the next load.
			var old = new ContentData { createDate = DateTime.Today.AddDays(-1).ToBinary() };
			var kept = new CachedApp("com.studio.blocks");
			var dropped = new CachedApp("com.studio.dropped");
			old.data.AddRange(new[] { kept, dropped });
			old.SaveOnDisk();
			// The kept app gets a real sample image and the dropped app gets placeholder files, so
			// the test can check which files survive the refresh.
			File.Copy(Path.Combine(SampleData, "HomeVideoAd", "com.studio.blocks.jpg"), kept.GetImagePath());
			File.WriteAllText(dropped.GetImagePath(), "image");
			File.WriteAllText(dropped.GetVideoPath(), "video");

			Host.Banner("{\"model\":0}", false);

			AssertInOrder(catalogRequest, "OnAdLoaded(Block Tower");
			// No request line for the kept image means its file already in the cache was used.
			Assert.DoesNotContain("com.studio.blocks.jpg", Out);
			Assert.True(File.Exists(kept.GetImagePath()));
			Assert.False(File.Exists(dropped.GetImagePath()) || File.Exists(dropped.GetVideoPath()));
			// After the refresh the list holds the apps of the served sample catalog, not the two
			// saved ones.
			Assert.Equal(3, TargetAdManager.contentData.Count);
		}

		[Fact]
		public void UnreachableServerAndUnknownGroupGiveNetworkError()
		{
			Start();
			// With no web address the catalog cannot be fetched.
			Engine.webAddress = null;
			Assert.Equal(TargetAdManager.CODE_NETWORK_ERROR, Host.Interstitial(staticLow, false).loaded);

			Start();
			// The group is appended to the catalog file name, and the sample data has no such
			// file, so the host answers 404.
			Assert.Equal(TargetAdManager.CODE_NETWORK_ERROR, Host.Interstitial("{\"group\":\"other\"}", false).loaded);
			Assert.Contains("Server /AdData/OBTAVELAdTargetAndroidother.json 404", Out);
		}

		[Fact]
		public void MissingMediaMovesOnToTheNextApp()
		{
			// The blocks image and the racing video are removed from the served copy, so those
			// downloads fail.
			Start(Data(d =>
			{
				File.Delete(Path.Combine(d, "HomeVideoAd", "com.studio.blocks.jpg"));
				File.Delete(Path.Combine(d, "HomeVideoAd", "com.studio.racing.mp4"));
			}));
			Host.Interstitial(staticLow, false);
			Host.Interstitial("{\"model\":0,\"content\":2}", false);

			// The first ad skips blocks after its 404 and shows the farm app as static. The second
			// ad, with content 2, gets 404 for the racing video and plays the farm video.
			AssertInOrder("com.studio.blocks.jpg 404", "Text \"Happy Farm\"", "OnClosed", "com.studio.racing.mp4 404", "com.studio.farm.mp4 200", "VideoContainer", "OnClosed");
		}

		[Fact]
		public void NoAppWithMediaGivesNoFill()
		{
			Start(Data(d =>
			{
				foreach (var image in Directory.GetFiles(d, "*.jpg", SearchOption.AllDirectories))
					File.Delete(image);
			}));

			// With every jpg gone, no app has a static image to show.
			Assert.Equal(TargetAdManager.CODE_NO_FILL, Host.Interstitial(staticLow, false).loaded);

			// With no fixed content a static model is picked again while its video is unchecked.
			Start(Data(d =>
			{
				File.Delete(Path.Combine(d, "HomeVideoAd", "com.studio.blocks.jpg"));
				// A catalog with one app whose only model has content 1, with that app's image
				// deleted.
				File.WriteAllText(Path.Combine(d, "AdData", "OBTAVELAdTargetAndroid.json"), "{\"data\":[{\"alias\":\"com.studio.blocks\",\"models\":[{\"type\":0,\"hits\":3,\"content\":1}]}]}");
			}));
			// Without a content field the request uses the default content, Uncnow.
			Assert.Equal(TargetAdManager.CODE_NO_FILL, Host.Interstitial("{\"model\":0}", false).loaded);
		}

		[Fact]
		public void WeakDeviceGetsStaticContent()
		{
			Start();
			// Set after Start, which sets 4096, so only this ad sees 512 MB of memory.
			SystemInfo.systemMemorySize = 512;
			Host.Interstitial("{\"model\":0,\"content\":2}", false);

			// Content 2 is asked for, yet the image is fetched and shown, and no video is
			// requested.
			AssertInOrder("com.studio.blocks.jpg 200", "Promo sprite", "OnClosed");
			Assert.DoesNotContain(".mp4", Out);
		}

		[Fact]
		public void AppWithAllShowsSpentLeavesTheListWithItsFiles()
		{
			// Blocks has a single show left; farm has hits -1, which the rotation test shows is
			// not treated as spent.
			Start(Data(d => File.WriteAllText(Path.Combine(d, "AdData", "OBTAVELAdTargetAndroid.json"),
				"{\"data\":[{\"alias\":\"com.studio.blocks\",\"models\":[{\"type\":0,\"hits\":1,\"content\":1}]},{\"alias\":\"com.studio.farm\",\"models\":[{\"type\":0,\"hits\":-1,\"content\":0}]}]}")));
			Host.Interstitial(staticLow, false);

			// The saved file keeps blocks with its hits counted down to 0, while the list in
			// memory drops it along with its image.
			Assert.Equal(0, Saved()[0].models[0].hits);
			Assert.Equal("com.studio.farm", TargetAdManager.contentData[0].alias);
			Assert.Equal(1, TargetAdManager.contentData.Count);
			Assert.False(File.Exists(new CachedApp("com.studio.blocks").GetImagePath()));
		}

		[Fact]
		public void RotationSkipsSpentModelsAndKnownMissingMedia()
		{
			var any = new Model { type = ModelType.Low, hits = -1, content = AdContent.Any };
			var video = new Model { type = ModelType.Low, hits = 0, content = AdContent.VideoOnly };
			// A model with any content fits a banner request, and a video-only model fits an
			// Uncnow request but not a static-only one.
			Assert.True(any.IsSupported(AdContent.BannerOnly));
			Assert.True(video.IsSupported(AdContent.Uncnow));
			Assert.False(video.IsSupported(AdContent.StaticOnly));

			var app = new CachedApp("a") { models = new[] { video, any } };
			// The first model has no hits left, so the search moves on to the second model.
			Assert.Same(any, app.FindModel(ModelType.Low, AdContent.VideoOnly));
			Assert.Null(app.FindModel(ModelType.Mid, AdContent.VideoOnly));
			app.videoStatus = HttpStatusCode.NotFound;
			// A video status of 404 rules out video-only requests but leaves static ones possible.
			Assert.Null(app.FindModel(ModelType.Low, AdContent.VideoOnly));
			Assert.Same(any, app.FindModel(ModelType.Low, AdContent.StaticOnly));

			var list = new ContentData();
			for (int i = 0; i < 4; i++)
				list.data.Add(new CachedApp("app" + i) { models = new[] { new Model { type = ModelType.Low, hits = 1, content = AdContent.StaticOnly } }, imageStatus = HttpStatusCode.OK });
			list[1].models[0].hits = 0;
			list[2].imageStatus = HttpStatusCode.NotFound;
			list.index[0] = 1;
			// Starting at index 1, app 1 (no hits left) and app 2 (image 404) are passed over,
			// which gives 3.
			Assert.Equal(3, list.SetNextReadyIndex(ModelType.Low, AdContent.StaticOnly));
			list[3].models[0].hits = 0;
			list.index[0] = 3;
			Assert.Equal(3, list.SetNextReadyIndex(ModelType.Low, AdContent.StaticOnly));
		}

		[Fact]
		public void DelegateListenerDrivesAnInterstitialObject()
		{
			Start();

			// The delegate listener loads, opens, taps close and closes the interstitial in that
			// order.
			Assert.True(Host.Delegates(staticLow));
			AssertInOrder("OnLoaded", "OnOpen", "Tap CloseBtn", "OnClosed");
		}
	}
}
