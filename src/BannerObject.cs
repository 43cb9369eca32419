/*
 * Loads one banner ad for a listener. Request has TargetAdManager prepare the shared content
 * cache. OnCachePrepared moves the banner cursor in TargetAdManager.contentData onto a ready app.
 * FindNextCache then walks the apps round-robin until one has a banner-capable model for
 * settings.model. That app's cached image is fetched, then its icon, and only then does the
 * listener receive the name, icon, install badge, image bytes and a click handler. cachedApp,
 * modelApp and the start index carry state between these asynchronous callbacks.
 */
using UnityEngine;
using System;
using OBTAVEL;
using System.Net;
using System.IO;
#pragma warning disable 0414

namespace OBTAVEL.ADS.TargetAd
{
    public sealed class BannerObject
    {
        private readonly IBannerListener adapter;
        private readonly ServerParams settings;
        /// <summary>
        /// This is the banner cursor value where the search began. FindNextCache and the later
        /// callbacks report no-fill once the shared cursor returns to it.
        /// </summary>
        private int startSearchContentIndex;

        private CachedApp cachedApp;
        private Model modelApp;

        public BannerObject(IBannerListener adapter, ServerParams serverParams)
        {
            this.adapter = adapter;
            this.settings = serverParams;
        }

        public void Request()
        {
            TargetAdManager.PrepareCache(settings.group, OnCachePrepared);
        }

        private void OnCachePrepared(int code)
        {
            if (code != TargetAdManager.CODE_OK)
            {
                adapter.OnAdFailedToLoad(code);
                return;
            }

            // The cursor moves to an app whose image is already cached and whose model fits. The
            // returned value is both the first candidate and the end mark of the loop.
            startSearchContentIndex = TargetAdManager.contentData.SetNextReadyIndex(settings.model, AdContent.BannerOnly);
            FindNextCache();
        }

        private void FindNextCache()
        {
            // The loop reads the shared cursor rather than the start index, so a call deferred
            // after a 404 resumes where the previous attempt stopped.
            var currentIndex = TargetAdManager.contentData.smallBannerIndex;
            do
            {
                var app = TargetAdManager.contentData[currentIndex];
                modelApp = app.FindModel(settings.model, AdContent.BannerOnly);
                if (modelApp != null)
                {
                    // The cursor moves past the chosen app before its download starts. Example:
                    // with four apps, start 1 and app 1 chosen, the cursor becomes 2. A later 404
                    // then resumes at 2, because 2 differs from the start.
                    TargetAdManager.contentData.SetNextBannerIndex();

                    this.cachedApp = app;
                    app.DownloadImage(OnBackgroundLoaded);
                    return;
                }

                // Example: with Count 3 and start 0, apps 0, 1 and 2 are checked, the cursor wraps
                // to 0, and the loop ends.
                currentIndex = TargetAdManager.contentData.SetNextBannerIndex();

            } while (startSearchContentIndex != currentIndex);

            // No app has a usable banner for this model.
            adapter.OnAdFailedToLoad(TargetAdManager.CODE_NO_FILL);
        }

        /// <summary>
        /// Only a 404 moves on to another app. OK continues with the icon, and any other status
        /// counts as a network error.
        /// </summary>
        private void OnBackgroundLoaded(HttpStatusCode result)
        {
            if (result == HttpStatusCode.OK)
            {
                cachedApp.DownloadIcon(OnContentReady);
            }
            else if (result == HttpStatusCode.NotFound)
            {
                // A missing image on the server skips to the next app; deferring a frame keeps the
                // search off this download callback's stack. Back at the start, every app was tried.
                if (TargetAdManager.contentData.smallBannerIndex == startSearchContentIndex)
                    adapter.OnAdFailedToLoad(TargetAdManager.CODE_NO_FILL);
                else NextFrameCall.Add(FindNextCache);
            }
            else
            {
                adapter.OnAdFailedToLoad(TargetAdManager.CODE_NETWORK_ERROR);
            }
        }

        private void OnContentReady()
        {
            // Sprite's implicit bool is false for a null or destroyed sprite, so an icon download
            // that yielded nothing ends up here.
            if (cachedApp.icon)
            {
                try
                {
                    Sprite badge = Resources.Load<Sprite>("HomeAds/installIcon");
                    byte[] texture = File.ReadAllBytes(cachedApp.GetImagePath());
                    adapter.OnAdLoaded(OnClickAd, cachedApp.name, cachedApp.icon, badge, texture);
                    // Only banner-only models spend a hit here, and a count at or below zero is
                    // left unchanged.
                    if (modelApp.content == AdContent.BannerOnly && modelApp.hits > 0)
                        modelApp.hits--;
                    TargetAdManager.AnalyticsLog(settings.model, "Banner", "Shown");
                    return;
                }
                catch(Exception e)
                {
                    Utils.LogException(e, "Load from cache");
                }
            }

            // Missing icon or unreadable cached image falls through to the next app, until every app
            // was tried.
            if (TargetAdManager.contentData.smallBannerIndex == startSearchContentIndex)
                adapter.OnAdFailedToLoad(TargetAdManager.CODE_NO_FILL);
            else NextFrameCall.Add(FindNextCache);
        }

        /// <summary>
        /// This is handed to the listener as the click callback, and it uses cachedApp from the
        /// last successful load.
        /// </summary>
        public void OnClickAd()
        {
            TargetAdManager.AnalyticsLog(settings.model, "Banner", "Click");
            Application.OpenURL(ConstSettings.GetUTMLink(cachedApp.alias, "OBTAVELTargetAd", "obtavel_cpm_" + settings.model.ToString(), AdType.Banner, settings.locale, false));
        }
    }
}
