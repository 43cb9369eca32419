/*
 * Tests the rewarded video ad: it rewards only at the end of the video, skipping gives no reward,
 * and the mute button, replay, loading overlay and landscape layout all work. It also checks the
 * fallback to the static promo when the cached video file is missing. Loaded builds a listener
 * directly on a Host.Game and pumps frames until the ad has loaded, so tests that use it must not
 * call Start first. The Screen size and sleep timeout are static state, so tests that change them
 * set them back.
 */
namespace OBTAVEL.ADS.TargetAd.Tests
{
	using System.IO;
	using System.Text.RegularExpressions;
	using OBTAVEL.ADS.TargetAd.Example;
	using UnityEngine;
	using Xunit;

	public class RewardedTests : GameTest
	{
		/// <summary>
		/// Only model 0 is given, so the delay and the content take their defaults.
		/// </summary>
		private const string rewardedLow = "{\"model\":0}";

		[Fact]
		public void RewardsAtTheEndOfTheVideo()
		{
			Start();
			var game = Host.Rewarded(rewardedLow, false);

			// The default delay of 5 gives 60 seconds, capped by the 10.4 s clip.
			AssertInOrder("OnLoaded(-1)", "state=Shown", "OnShown", "Text \"10\"", "state=Complete", "OnCompleted", "Tap CloseBtn", "OnClosed");
			Assert.True(game.closed);
		}

		[Fact]
		public void SkipGivesNoReward()
		{
			Start();
			var game = Host.Rewarded(rewardedLow, true);

			// CloseBtn is tapped twice before OnClosed, and no completion is logged.
			AssertInOrder("OnShown", "Tap CloseBtn", "Tap CloseBtn", "OnClosed");
			Assert.False(game.completed);
			Assert.DoesNotContain("state=Complete", Out);
		}

		/// <summary>A new game with a rewarded ad for the game loaded.</summary>
		private Unity.InterstitialListener Loaded(Host.Game game)
		{
			Start();
			// The game serves as the rewarded provider, so the test can read game.completed
			// afterwards.
			var ad = new Unity.InterstitialListener((Unity.IRewardedProvider)game, ServerParams.FromJson(rewardedLow));
			ad.Request();
			Host.RunUntil(ad.IsLoaded);
			return ad;
		}

		[Fact]
		public void MuteReplayAndLoadingOverlay()
		{
			var game = new Host.Game();
			var ad = Loaded(game);
			ad.Show();
			// The loading overlay appears at once and goes away when playback starts.
			Assert.NotNull(GameObject.Find("LoadingUI"));

			Host.RunUntil(() => GameObject.Find("MuteIndicator") != null);
			Assert.Null(GameObject.Find("LoadingUI"));
			// The screen is kept awake during playback and set back to the system setting after
			// closing.
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			Host.Tap("MuteVideo");
			Assert.Null(GameObject.Find("MuteIndicator"));

			Host.RunUntil(() => GameObject.Find("RestartBtn") != null);
			Host.Tap("RestartBtn");
			Host.RunUntil(() => GameObject.Find("VideoContainer") != null);
			// The replay turns sound back on, so the mute indicator returns.
			Assert.NotNull(GameObject.Find("MuteIndicator"));
			Host.RunUntil(() => GameObject.Find("VideoContainer") == null);
			Host.Tap("CloseBtn");

			AssertInOrder("OnCompleted", "state=Restart", "OnClosed");
			// Replaying the video does not reward the player a second time.
			Assert.Single(Regex.Matches(Out, "OnCompleted"));
			Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
		}

		[Fact]
		public void LandscapeReplayMovesTheInstallButtonToTheCorner()
		{
			var ad = Loaded(new Host.Game());
			Screen.width = 1920;
			Screen.height = 1080;
			try
			{
				ad.Show();
				Host.RunUntil(() => GameObject.Find("RestartBtn") != null);
				Host.Tap("RestartBtn");
				// Fifteen frames give the replay layout time to settle.
				for (int i = 0; i < 15; i++)
					Engine.Frame();

				var install = GameObject.Find("InstallBtn").GetComponent<RectTransform>();
				Assert.Equal(Vector2.one, install.anchorMin);
				// In landscape the install button is anchored to the top-right corner, at -70,
				// -20.
				Assert.Equal(new Vector2(-70, -20), install.anchoredPosition);
			}
			finally
			{
				// Restores the portrait size that other tests expect.
				Screen.width = 1080;
				Screen.height = 1920;
			}
		}

		[Fact]
		public void MissingVideoFileFallsBackToTheStaticPromo()
		{
			var game = new Host.Game();
			var ad = Loaded(game);
			// The video is deleted after it has loaded, so its absence only shows up when the ad
			// is shown.
			File.Delete(Path.Combine(cache, "psvtargetadcache", "com.studio.racing.mp4"));
			ad.Show();
			Host.RunUntil(() => Host.IsEnabled("CloseBtn"));

			Assert.Null(GameObject.Find("MuteVideo"));
			Assert.True(Host.Tap("CloseBtn"));
			AssertInOrder("OnShown", "OnClosed");
			Assert.False(game.completed);
		}
	}
}
