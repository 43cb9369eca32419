/*
 * Loads and shows one interstitial or rewarded ad. Request may force static content on weak
 * devices, and after cache preparation the model's cursor is placed on a ready app. FindNextCache
 * walks the apps round-robin until a model fits, searching RewardedOnly when handleComplete is
 * set. The chosen video or image is downloaded; after a video the image is fetched too before the
 * listener hears OnAdLoaded. ShowInterstitial builds an InterstitialView, opening spends a hit and
 * saves the data, and closing removes exhausted apps and disposes the view and listener.
 */
using UnityEngine;
using System;
using OBTAVEL;
using System.Net;
using UnityEngine.Video;
using UnityEngine.EventSystems;
#pragma warning disable 0414

namespace OBTAVEL.ADS.TargetAd
{
    public sealed class InterstitialObject : IDisposable
    {
        public readonly ServerParams settings;
        private readonly IInterstitialListener adapter;
        /// <summary>
        /// When set, the ad runs as rewarded: the search uses RewardedOnly, completion is reported,
        /// a click keeps the view open, and the default close delay becomes 60.
        /// </summary>
        private readonly bool handleComplete;

        private InterstitialView player;
        private CachedApp cachedApp;
        private Model appModel;
        private int startSearchContentIndex;

        public InterstitialObject (IInterstitialListener adapter, ServerParams serverParams, bool handleComplete)
        {
            this.adapter = adapter;
            this.settings = serverParams;
            this.handleComplete = handleComplete;
        }

        public void Request ()
        {
            if(settings.content != AdContent.StaticOnly)
            {
                // Any one of these switches to StaticOnly: under 750 MB of system memory, under
                // 256 MB of graphics memory, or a maximum cubemap size below 2048.
                if(SystemInfo.systemMemorySize < 750 || SystemInfo.graphicsMemorySize < 256 || SystemInfo.maxCubemapSize < 2048)
                {
                    settings.content = AdContent.StaticOnly;
                }
            }
            
            TargetAdManager.PrepareCache(settings.group, OnCachePrepared);
        }

        private void OnCachePrepared (int code)
        {
            if (code != TargetAdManager.CODE_OK)
            {
                adapter.OnAdFailedToLoad(code);
                return;
            }

            // Rewarded requests ignore settings.content when picking the start app.
            startSearchContentIndex = TargetAdManager.contentData.SetNextReadyIndex(settings.model, handleComplete ? AdContent.RewardedOnly : settings.content);
            FindNextCache ();
        }

        private void FindNextCache()
        {
            var type = settings.model;
            var currentIndex = TargetAdManager.contentData.GetIndex(type);
            do
            {
                var app = TargetAdManager.contentData [currentIndex];
                var model = app.FindModel (type, handleComplete ? AdContent.RewardedOnly : settings.content);
                if (model != null)
                {
                    // The model's cursor moves past the chosen app, so the next request tries a
                    // different one.
                    TargetAdManager.contentData.SetNextIndex (type);

                    this.cachedApp = app;
                    appModel = model;
                    // Uncnow defers to the model's own content. Video kinds download the video,
                    // and every other kind downloads the image.
                    switch (settings.content == AdContent.Uncnow ? model.content : settings.content)
                    {
                        case AdContent.Any:
                        case AdContent.VideoOnly:
                        case AdContent.RewardedOnly:
                            app.DownloadVideo(OnInterstitialLoaded);
                            return;

                        default:
                            app.DownloadImage(OnInterstitialLoaded);
                            return;
                    }
                }

                currentIndex = TargetAdManager.contentData.SetNextIndex(type);
                
            } while (startSearchContentIndex != currentIndex);

            
            adapter.OnAdFailedToLoad(TargetAdManager.CODE_NO_FILL);
        }

        public void ShowInterstitial ()
        {
            // Without a loaded app, the request closes at once so the listener still gets
            // OnAdClosed.
            if (cachedApp == null)
            {
                OnInterstitialClosed();
                return;
            }

            if (player != null)
                player.Destroy();

            int delay;
            // Example: a rewarded ad whose delay equals ServerParams.delayCloseSeconds waits 60
            // instead.
            if (handleComplete && settings.delay == ServerParams.delayCloseSeconds)
                delay = 60;
            else delay = settings.delay;

            var content = settings.content == AdContent.Uncnow ? appModel.content : settings.content;

            player = new InterstitialView(cachedApp, OnInterstitialClosed, OnInterstitialClicked, delay, content);
            switch (content)
            {
                case AdContent.Any:
                case AdContent.VideoOnly:
                case AdContent.RewardedOnly:
                    // The loading UI stays up until OnInterstitialOpened hides it.
                    ServiceFade.ShowLoadingUI();

                    var callComplete = handleComplete ? OnVideoCompleted : (Action)null;
                    player.CreateVideoView (OnInterstitialOpened, callComplete, OnVideoRestart);
                    break;

                case AdContent.StaticOnly:
                    player.ShowStaticOnly ();
                    OnInterstitialOpened();
                    break;

                // A content kind with no view closes at once.
                default:
                    OnInterstitialClosed ();
                    return;
            }
        }

        private void OnImageLoadedAfterVideo (HttpStatusCode result)
        {
            // A missing image changes the model to VideoOnly. Either way, the ad is reported
            // loaded on the next frame.
            if(result == HttpStatusCode.NotFound)
            {
                appModel.content = AdContent.VideoOnly;
            }
            NextFrameCall.Add (adapter.OnAdLoaded);
        }

        private void OnInterstitialLoaded (HttpStatusCode result)
        {
            if (result == HttpStatusCode.OK)
            {
                // This checks the model's content, not settings.content, so every non-static model
                // also fetches the image.
                if (appModel.content != AdContent.StaticOnly)
                {
                    cachedApp.DownloadImage(OnImageLoadedAfterVideo);
                }
                else
                {
                    NextFrameCall.Add(adapter.OnAdLoaded);
                }
            }
            else if (result == HttpStatusCode.NotFound)
            {
                // Back at the start, every app was tried once.
                if (TargetAdManager.contentData.GetIndex(settings.model) == startSearchContentIndex)
                    adapter.OnAdFailedToLoad(TargetAdManager.CODE_NO_FILL);
                else NextFrameCall.Add (FindNextCache);
            }
            else
            {
                adapter.OnAdFailedToLoad(TargetAdManager.CODE_NETWORK_ERROR);
            }
        }

        public void OnInterstitialClosed ()
        {
            // The app is dropped only after this model and all its others have zero hits. Remove
            // may also delete the app's files.
            if (appModel != null && appModel.hits == 0 && cachedApp.IsDoneHits ())
            {
                TargetAdManager.contentData.Remove(cachedApp);
            }
            adapter.OnAdClosed();
            Dispose();
        }

        private void OnInterstitialClicked(PointerEventData eventData = null)
        {
            var adType = handleComplete ? AdType.RewardedVideo : AdType.Interstitial;
            TargetAdManager.AnalyticsLog(appModel.type, adType.ToString(), "Click");
            adapter.OnAdClicked();
            Application.OpenURL(ConstSettings.GetUTMLink(cachedApp.alias, "OBTAVELTargetAd", "obtavel_cpm_" + settings.model.ToString(), adType, settings.locale, false));
            // Interstitials close on the next frame after a click, while rewarded ads stay open.
            if (!handleComplete)
            {
                player.Destroy();
                player = null;
                NextFrameCall.Add(OnInterstitialClosed);
            }
        }

        private void OnInterstitialOpened(VideoPlayer vid = null)
        {
            var adType = handleComplete ? AdType.RewardedVideo : AdType.Interstitial;
            TargetAdManager.AnalyticsLog(appModel.type, adType.ToString(), "Shown");

            ServiceFade.HideLoadingUI();
            player.Play();
            // Only positive hit counts are spent, and the save runs a frame later with the new
            // count.
            if (appModel.hits > 0)
            {
                appModel.hits--;
            }
            adapter.OnAdOpened();
            NextFrameCall.Add(TargetAdManager.contentData.SaveOnDisk);

            // The install panel is built once the icon is ready; that callback comes on a later
            // frame.
            cachedApp.DownloadIcon (player.CreateInstallPanel);
        }

        private void OnVideoCompleted ()
        {
            var adType = handleComplete ? AdType.RewardedVideo : AdType.Interstitial;
            TargetAdManager.AnalyticsLog(appModel.type, adType.ToString(), "Complete");
            adapter.OnVideoCompleted();
        }

        private void OnVideoRestart()
        {
            var adType = handleComplete ? AdType.RewardedVideo : AdType.Interstitial;
            TargetAdManager.AnalyticsLog(appModel.type, adType.ToString(), "Restart");
        }

        /// <summary>
        /// OnInterstitialClosed calls this after OnAdClosed, so the listener is disposed too and
        /// the object is not reused.
        /// </summary>
        public void Dispose()
        {
            if (player != null)
                player.Destroy();

            if (adapter != null)
                adapter.Dispose();
        }
    }
}
