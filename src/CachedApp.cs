/*
 * Represents one advertised app keyed by alias: its models with hit counts, plus cached video and
 * image files under the temporary cache path. videoStatus and imageStatus are saved with the app;
 * the default value means unknown, and RefreshStatus fills it in from file existence.
 * DownloadVideo and DownloadImage report OK at once when the status or file shows the media is
 * present, join an in-flight download if one exists, or else start one. The result handler of that
 * download records the status and deletes the file on failure. DownloadIcon loads the display name
 * and icon through a coroutine and merges callers that arrive while it runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using OBTAVEL;
using System.Text;
using System.IO;
#pragma warning disable 0414

namespace OBTAVEL.ADS.TargetAd
{
    /// <summary>
    /// The class is saved with JsonUtility inside ContentData. name and icon are NonSerialized, and
    /// private fields are skipped, so in-flight downloads and the icon are rebuilt each session.
    /// </summary>
    [Serializable]
    public sealed class CachedApp
    {
        public string alias;
        public Model[] models;
        [NonSerialized] public string name;
        [NonSerialized] public Sprite icon;
                        public HttpStatusCode videoStatus;
                        public HttpStatusCode imageStatus;

        private const string ftpRoot = "https://media.example/HomeVideoAd/";
        private const string cacheFolder = "/psvtargetadcache/";
        private const string videoFormat = ".mp4";
        private const string imageFormat = ".jpg";

        private LoadableCacheContent loadableVideo;
        private LoadableCacheContent loadableImage;
        /// <summary>
        /// These are the callbacks waiting on the running icon coroutine; null means no coroutine
        /// is running.
        /// </summary>
        private Action onIconLoaded;

        public CachedApp ()
        {
        }

        public CachedApp(string alias) {
            this.alias = alias;
        }

        /// <summary>
        /// Only a status still at its default is filled in, so a recorded 404 stays. StaticOnly and
        /// BannerOnly check the image, and every other target checks the video.
        /// </summary>
        public void RefreshStatus (AdContent target)
        {
            if (target == AdContent.StaticOnly || target == AdContent.BannerOnly)
            {
                if (imageStatus == default(HttpStatusCode))
                {
                    if (File.Exists(GetImagePath()))
                        imageStatus = HttpStatusCode.OK;
                    else imageStatus = HttpStatusCode.NotFound;
                }
            }
            else
            {
                if (videoStatus == default(HttpStatusCode))
                {
                    if (File.Exists(GetVideoPath()))
                        videoStatus = HttpStatusCode.OK;
                    else videoStatus = HttpStatusCode.NotFound;
                }
            }
        }

        /// <summary>
        /// Returns the first model of the given type that has non-zero hits and supports the
        /// content. A NotFound media status skips the model, but an unknown status still qualifies,
        /// so the caller's download decides.
        /// </summary>
        public Model FindModel (ModelType type, AdContent content)
        {
            var length = models.Length;
            for(int i = 0; i < length; i++)
            {
                var current = models[i];
                if(current.type == type && current.hits != 0 && current.IsSupported(content))
                {
                    if (content == AdContent.StaticOnly || content == AdContent.BannerOnly)
                    {
                        if (imageStatus == HttpStatusCode.NotFound)
                            continue;
                    }
                    else
                    {
                        if (videoStatus == HttpStatusCode.NotFound)
                            continue;
                    }

                    return current;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true when every model's hit count is zero, including when there are no models.
        /// </summary>
        public bool IsDoneHits ()
        {
            var length = models.Length;
            for (int i = 0; i < length; i++)
                if (models[i].hits != 0)
                    return false;

            return true;
        }

        public void DeleteVideo()
        {
            try
            {
                var path = GetVideoPath();
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                OBTAVEL.Utils.LogException(e, "Delete cached video");
            }
        }

        public void DeleteImage()
        {
            try
            {
                var path = GetImagePath();
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                OBTAVEL.Utils.LogException(e, "Delete cached video");
            }
        }

        /// <summary>
        /// The folder is created on demand, so callers can write straight to the returned paths.
        /// </summary>
        public string GetRoot()
        {
            string root = Application.temporaryCachePath + cacheFolder;
            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }
            return root;
        }

        public string GetVideoPath()
        {
            return GetRoot() + alias + videoFormat;
        }

        public string GetImagePath()
        {
            // The cached image is stored as alias plus ".texture", not under the remote ".jpg"
            // name. BannerObject reads the bytes back from this path.
            return GetRoot() + alias + ".texture";
        }

        public void DownloadVideo(Action<HttpStatusCode> complete)
        {
            if (videoStatus == HttpStatusCode.OK)
            {
                if (complete != null)
                    complete.Invoke(HttpStatusCode.OK);
                return;
            }

            // A call made during a running download subscribes to it, so every waiter hears the
            // one result.
            if (loadableVideo != null && !loadableVideo.isDone)
            {
                loadableVideo.complete += complete;
                return;
            }

            var outFile = GetVideoPath();
            // A file left from an earlier session counts as OK without any network request.
            if (File.Exists(outFile))
            {
                videoStatus = HttpStatusCode.OK;

                if (complete != null)
                    complete.Invoke(HttpStatusCode.OK);

                return;
            }

            var url = ftpRoot + alias + videoFormat;

            // DownloadVideoResult stores the status and clears loadableVideo, so a later call can
            // start afresh.
            loadableVideo = new LoadableCacheContent(url, outFile, DownloadVideoResult);
            loadableVideo.complete += complete;
            loadableVideo.LoadAsync();
        }

        /// <summary>
        /// Mirrors DownloadVideo for the image file and imageStatus.
        /// </summary>
        public void DownloadImage (Action<HttpStatusCode> complete)
        {
            if (imageStatus == HttpStatusCode.OK)
            {
                if (complete != null)
                    complete.Invoke(HttpStatusCode.OK);

                return;
            }

            if (loadableImage != null && !loadableImage.isDone)
            {
                loadableImage.complete += complete;
                return;
            }

            var outFile = GetImagePath();
            if (File.Exists(outFile))
            {
                imageStatus = HttpStatusCode.OK;

                if (complete != null)
                    complete.Invoke(HttpStatusCode.OK);

                return;
            }

            var url = ftpRoot + alias + imageFormat;

            loadableImage = new LoadableCacheContent(url, outFile, DownloadImageResult);
            loadableImage.complete += complete;
            loadableImage.LoadAsync();
        }
        
        public void DownloadIcon (Action onLoaded)
        {
            // Even with the icon already loaded, the callback runs on the next frame, so callers
            // always get it asynchronously.
            if (icon)
            {
                if (onLoaded != null)
                    OBTAVEL.NextFrameCall.Add (onLoaded);
            }
            else
            {
                // The first caller starts the coroutine, and later callers join the delegate
                // chain.
                if (onIconLoaded == null)
                {
                    onIconLoaded = onLoaded;
                    CoroutineHandler.Start(DownloadAppIcon(), false);
                }
                else
                {
                    onIconLoaded += onLoaded;
                }
            }
        }

        private IEnumerator DownloadAppIcon ()
        {
            // The first yield delays all the work by one frame.
            yield return null;

            var platform = "0";
            if(Application.platform == RuntimePlatform.IPhonePlayer)
                platform = "1";

            var locale = Languages.GetLanguage().ToString();
            
            // platform is "1" on iPhone and "0" elsewhere. The hash is an MD5 of the alias,
            // platform and locale values sent in the query, plus a fixed suffix.
            var queryBuilder = new StringBuilder("https://appinfo.example/Scr/home_ads.php?").Append ("locale=").Append (Languages.GetLanguage().ToString()).Append ("&alias=").Append (WWW.EscapeURL(alias)).Append ("&platform=").Append(platform).Append ("&hash=").Append (OBTAVEL.Utils.Md5Sum(alias + platform + locale + "HASH_SALT_PLACEHOLDER"));

            FTPAppContent appContent = null;
            using (var wwwGetContent = new WWW (queryBuilder.ToString()))
            {
                yield return wwwGetContent;
                while (!wwwGetContent.isDone)
                    yield return null;

                // On a request or JSON error, appContent stays null and name keeps its previous
                // value.
                if (string.IsNullOrEmpty(wwwGetContent.error))
                {
                    try
                    {
                        appContent = JsonUtility.FromJson<FTPAppContent> (wwwGetContent.text);
                        name = FTPAppContent.UnencodeHtml(appContent.title);
                    }
                    catch(Exception e)
                    {
                        OBTAVEL.Utils.LogException (e, "OBTAVEL Target Ads from Json App content");
                    }
                }
                else
                {
                    Debug.LogError ("OBTAVEL Target Ads can't get app content. Error: " + wwwGetContent.error);
                }
            }

            // A locally cached icon is tried first. The network is used only if that fails and the
            // response gave an image URL.
            if (!Texture2DUtils.TryLoadIconFor(alias, out icon)
                && appContent != null
                && !string.IsNullOrEmpty(appContent.image))
            {
                using (var wwwImageContent = new WWW(appContent.image))
                {
                    yield return wwwImageContent;
                    while (!wwwImageContent.isDone)
                        yield return null;

                    if (string.IsNullOrEmpty(wwwImageContent.error))
                    {
                        // LoadImageIntoTexture resizes this 2x2 texture to the downloaded image.
                        var result = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                        wwwImageContent.LoadImageIntoTexture(result);
                        if (result)
                        {
                            result.filterMode = FilterMode.Trilinear;
                            icon = Sprite.Create(result, new Rect(0f, 0f, result.width, result.height), new Vector2(0.5f, 0.5f));

                            NextFrameCall.Add(() => Texture2DUtils.CacheLikeIconFor(alias, result));
                        }
                    }
                }
            }

            // Waiters are called even when no icon was obtained, so they must check icon
            // themselves.
            if (onIconLoaded != null)
                onIconLoaded();

            // Clearing the delegate marks the coroutine finished, so the next DownloadIcon call
            // starts a new one.
            onIconLoaded = null;
        }

        private void DownloadVideoResult (HttpStatusCode result)
        {
            // A failed download leaves no file behind. A stored NotFound then makes FindModel skip
            // this app's media.
            if (result != HttpStatusCode.OK)
                DeleteVideo();

            videoStatus = result;
            this.loadableVideo = null;
        }

        private void DownloadImageResult(HttpStatusCode result)
        {
            if (result != HttpStatusCode.OK)
                DeleteImage();

            imageStatus = result;
            this.loadableImage = null;
        }

        /// <summary>
        /// Only the video status is shown here.
        /// </summary>
        public override string ToString()
        {
            return alias + " state " + videoStatus;
        }
    }
}
