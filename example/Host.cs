namespace OBTAVEL.ADS.TargetAd.Example
{
	using System;
	using System.IO;
	using com.psvplugins.ads;
	using OBTAVEL.ADS.TargetAd.Server;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	/// <summary>
	/// The host's part: plays Unity and the game around the plug-in. Start sets the engine
	/// stand-in up and starts the plug-in as the game's start does; each job then runs frames until
	/// it ends, tapping as a player would.
	/// </summary>
	public static class Host
	{
		private const int maxFrames = 5000;

		public static AdServer server;

		public static void Start(string dataFolder, string cacheFolder, params string[] installedApps)
		{
			Application.platform = RuntimePlatform.Android;
			Application.temporaryCachePath = cacheFolder;
			Directory.CreateDirectory(cacheFolder);
			OBTAVELAdAdapter.installed.Clear();
			OBTAVELAdAdapter.installed.AddRange(installedApps);
			if (server == null)
				server = new AdServer(dataFolder);
			server.dataFolder = dataFolder;
			Engine.webAddress = server.address;
			AwakeStatic.AwakeAll();
		}

		public static Game Interstitial(string json, bool click)
		{
			var game = new Game();
			var ad = new Unity.InterstitialListener((Unity.IInterstitialProvider)game, ServerParams.FromJson(json));
			Play(ad, game, click, () => true);
			return game;
		}

		/// <summary>
		/// A rewarded video: close is tapped once the video has ended or, with skip, as soon as it is
		/// enabled.
		/// </summary>
		public static Game Rewarded(string json, bool skip)
		{
			var game = new Game();
			var ad = new Unity.InterstitialListener((Unity.IRewardedProvider)game, ServerParams.FromJson(json));
			Play(ad, game, false, () => skip || game.completed);
			return game;
		}

		/// <summary>
		/// A banner; with click, the game calls the click action it got, as a tap on the banner does.
		/// </summary>
		public static Game Banner(string json, bool click)
		{
			var game = new Game();
			new BannerObject(game, ServerParams.FromJson(json)).Request();
			RunUntil(() => game.loaded.HasValue);
			if (click && game.bannerClick != null)
				game.bannerClick();
			return game;
		}

		/// <summary>
		/// Plays the Java side of a native interstitial or rewarded ad: builds it through the
		/// registered factory, shows it once loaded, taps close (for rewarded, after the video has
		/// ended), then destroys it.
		/// </summary>
		public static OBTAVELAdAdapter NativeInterstitial(string json, bool rewarded)
		{
			var adapter = new OBTAVELAdAdapter();
			var ad = (AndroidJavaProxy)OBTAVELAdAdapter.factory.Invoke("BuildInterstitial", new object[] { adapter, json, rewarded });
			RunUntil(() => adapter.calls.Count > 0);
			if (adapter.calls[0] == "onAdLoaded()")
			{
				ad.Invoke("Show", new object[0]);
				CloseWhenEnabled(() => adapter.calls.Contains("onAdClosed()"), () => !rewarded || adapter.calls.Contains("onVideoCompleted()"));
			}
			ad.Invoke("Destroy", new object[0]);
			Engine.Frame();
			return adapter;
		}

		/// <summary>
		/// Plays the Java side of a native banner; with click, runs the Runnable it got.
		/// </summary>
		public static OBTAVELAdAdapter NativeBanner(string json, bool click)
		{
			var adapter = new OBTAVELAdAdapter();
			OBTAVELAdAdapter.factory.Invoke("BuildBanner", new object[] { adapter, json });
			RunUntil(() => adapter.calls.Count > 0);
			if (click && adapter.onClick != null)
				adapter.onClick();
			return adapter;
		}

		/// <summary>
		/// An InterstitialObject with a listener of delegates (Dummy.InterstitialListener): requested,
		/// shown once loaded, closed as soon as close is enabled.
		/// </summary>
		public static bool? Delegates(string json)
		{
			bool? loaded = null;
			var closed = false;
			var listener = new Dummy.InterstitialListener
			{
				OnLoaded = () => { loaded = true; Console.WriteLine("OnLoaded"); },
				OnLoadedFailed = () => { loaded = false; Console.WriteLine("OnLoadedFailed"); },
				OnOpen = () => Console.WriteLine("OnOpen"),
				OnClosed = () => { closed = true; Console.WriteLine("OnClosed"); },
				OnClick = () => Console.WriteLine("OnClick"),
			};
			var ad = new InterstitialObject(listener, ServerParams.FromJson(json), false);
			ad.Request();
			RunUntil(() => loaded.HasValue);
			if (loaded == true)
			{
				ad.ShowInterstitial();
				CloseWhenEnabled(() => closed, () => true);
			}
			return loaded;
		}

		/// <summary>
		/// Requests and shows the ad, prints what the player sees once the install panel is up, then
		/// taps install (with click) or close whenever it is enabled and mayClose agrees.
		/// </summary>
		private static void Play(Unity.InterstitialListener ad, Game game, bool click, Func<bool> mayClose)
		{
			ad.Request();
			RunUntil(() => game.loaded.HasValue);
			if (!ad.IsLoaded())
				return;

			ad.Show();
			RunUntil(() => game.closed || GameObject.Find("InstallPanel") != null);
			PrintTree(ServiceContainer.canvas, string.Empty);
			if (click)
				Tap("InstallBtn");
			CloseWhenEnabled(() => game.closed, mayClose);
		}

		private static void CloseWhenEnabled(Func<bool> closed, Func<bool> mayClose)
		{
			while (!closed())
			{
				RunUntil(() => closed() || mayClose() && IsEnabled("CloseBtn"));
				if (closed() || !Tap("CloseBtn"))
					return;
				Engine.Frame();
			}
		}

		public static void RunUntil(Func<bool> done)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
				Engine.Frame();
		}

		public static bool IsEnabled(string name)
		{
			var go = GameObject.Find(name);
			return go != null && go.GetComponent<PointerClickHandler>().enabled;
		}

		/// <summary>
		/// Taps the active object of that name; false when no enabled handler took the tap.
		/// </summary>
		public static bool Tap(string name)
		{
			Console.WriteLine("Tap " + name);
			var go = GameObject.Find(name);
			return go != null && ExecuteEvents.Execute(go, new PointerEventData(), ExecuteEvents.pointerClickHandler);
		}

		/// <summary>
		/// Prints the active objects under t: names, texts, sprites and textures.
		/// </summary>
		public static void PrintTree(Transform t, string indent)
		{
			if (!t.gameObject.activeSelf)
				return;
			var line = indent + t.gameObject.name;
			var text = t.GetComponent<Text>();
			if (text != null)
				line += " \"" + text.text + "\"";
			var image = t.GetComponent<Image>();
			if (image != null && image.sprite)
				line += " sprite " + image.sprite.name + " " + image.sprite.texture.width + "x" + image.sprite.texture.height;
			var raw = t.GetComponent<RawImage>();
			if (raw != null && raw.texture)
				line += " texture " + raw.texture.width + "x" + raw.texture.height;
			Console.WriteLine(line);
			for (int i = 0; i < t.childCount; i++)
				PrintTree(t.GetChild(i), indent + "  ");
		}

		/// <summary>
		/// The game's side of the ads: prints each event it receives.
		/// </summary>
		public sealed class Game : Unity.IInterstitialProvider, Unity.IRewardedProvider, IBannerListener
		{
			public int? loaded;
			public Action bannerClick;
			public bool closed;
			public bool completed;

			public void OnLoaded(int error_code)
			{
				loaded = error_code;
				Console.WriteLine("OnLoaded(" + error_code + ")");
			}

			public void OnShown()
			{
				Console.WriteLine("OnShown");
			}

			public void OnClosed()
			{
				closed = true;
				Console.WriteLine("OnClosed");
			}

			public void OnCompleted()
			{
				completed = true;
				Console.WriteLine("OnCompleted");
			}

			public void OnClicked()
			{
				Console.WriteLine("OnClicked");
			}

			public void OnAdLoaded(Action OnClick, string appName, Sprite appIcon, Sprite installIcon, byte[] backgroundImage)
			{
				loaded = TargetAdManager.CODE_OK;
				bannerClick = OnClick;
				Console.WriteLine("OnAdLoaded(" + appName + ", icon " + appIcon.texture.width + "x" + appIcon.texture.height + ", badge " + installIcon.texture.width + "x" + installIcon.texture.height + ", image " + backgroundImage.Length + " bytes)");
			}

			public void OnAdFailedToLoad(int code)
			{
				loaded = code;
				Console.WriteLine("OnAdFailedToLoad(" + code + ")");
			}
		}
	}
}
