/*
 * Holds the per-group list of cached apps and the round-robin cursors over it, saved as JSON under
 * the temporary cache path. index keeps one cursor per ModelType for interstitials, while
 * smallBannerIndex is one cursor shared by all banner requests. LoadData reuses the saved file
 * only when it was created today; otherwise it hands whatever it parsed to LoadableContentData.
 * SetNextReadyIndex puts a cursor on an app whose media is already cached, and ad objects use that
 * value as both the start and the end of their search.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using OBTAVEL;
using System.IO;
#pragma warning disable 0414

namespace OBTAVEL.ADS.TargetAd
{
    [Serializable]
    public sealed class ContentData
    {
        private const string storageFileName = "OBTAVELTargetAdCacheData";

        public long                 createDate;
        public int[]                index;
        public int                  smallBannerIndex;
        public List<CachedApp>      data;
        /// <summary>
        /// group is private and so not saved. LoadData sets it through SetGroup, and it becomes the
        /// suffix of the storage file name.
        /// </summary>
        private string              group;


        public ContentData()
        {
            var enums = Enum.GetNames(typeof(ModelType));
            // There is one cursor slot per ModelType name, indexed by the enum's integer value.
            index = new int[enums.Length];
            data = new List<CachedApp>();
        }

        public static LoadableContentData LoadData(Action<ContentData> result, string group)
        {
            ContentData loadedData = null;
            // An empty group falls back to the configured default, and "main" maps to no suffix.
            // Example: group "main" reads the file named without any suffix.
            if (string.IsNullOrEmpty(group))
                group = OBTAVELSettings.settings.ads_target_group;
            else if (group == "main")
                group = string.Empty;

            var file = Path.Combine(Application.temporaryCachePath, storageFileName + group);
            if (File.Exists(file))
            {
                try
                {
                    var content = File.ReadAllText(file);
                    loadedData = JsonUtility.FromJson<ContentData>(content);
                    var today = DateTime.Today.ToBinary();
                    // Only an exact match with today's date is reused. Data from an earlier day,
                    // even when parsed, goes to LoadableContentData for refresh.
                    if (today == loadedData.createDate)
                    {
                        loadedData.SetGroup (group);
                        if (result != null)
                            result.Invoke(loadedData);

                        // Null tells the caller the result was already delivered synchronously.
                        return null;
                    }
                }
                catch (Exception e)
                {
                    Utils.LogException(e, "OBTAVEL Target Ads Load local data");
                }
            }

            return new LoadableContentData (result, loadedData, group);
        }

        internal void SetGroup(string group)
        {
            this.group = group;
        }

        public CachedApp this [int i]
        {
            get { return data[i]; }
            set { data[i] = value; }
        }

        public int Count
        {
            get { return data.Count; }
        }

        public int GetIndex (ModelType model)
        {
            // The modulo keeps a saved cursor inside a list that has shrunk, so callers need at
            // least one app.
            return index[(int)model] % data.Count;
        }

        public int SetNextIndex(ModelType model)
        {
            // Example: index 4 with Count 5 becomes 0.
            var nextIndex = (index[(int)model] + 1) % Count;
            index[(int)model] = nextIndex;
            return nextIndex;
        }

        public int SetNextBannerIndex ()
        {
            return smallBannerIndex = (smallBannerIndex + 1) % Count;
        }

        public int SetNextReadyIndex (ModelType modelType, AdContent target)
        {
            if (target == AdContent.BannerOnly)
            {
                // Banners move the shared cursor. Other targets move the model's cursor, starting
                // from its normalized value.
                return smallBannerIndex = SetNextReadyIndex(smallBannerIndex, modelType, AdContent.BannerOnly);
            }
            else return index [(int)modelType] = SetNextReadyIndex(GetIndex(modelType), modelType, target);

        }

        /// <summary>
        /// Scans from 0, refreshing the disk status of apps before the cursor only, and returns the
        /// first ready app at or after the cursor. Example: with Count 6, cursor 4 and ready apps
        /// 0, 1 and 2, the scan stops at i 3 and returns 0. With only 0 and 1 ready, it returns 4.
        /// </summary>
        public int SetNextReadyIndex (int currIndex, ModelType modelType, AdContent target)
        {
            var noFoundCount = 0;
            int anyIndex = -1;
            for (int i = 0; i < Count && noFoundCount < 3; i++)
            {
                var app = this[i];

                if (i < currIndex)
                    app.RefreshStatus(target);

                HttpStatusCode status;
                if (target == AdContent.StaticOnly || target == AdContent.BannerOnly)
                    status = app.imageStatus;
                else status = app.videoStatus;

                if (status == HttpStatusCode.OK)
                {
                    var length = app.models.Length;
                    for (int j = 0; j < length; j++)
                    {
                        var current = app.models[j];
                        if (current.type == modelType && current.hits != 0 && current.IsSupported(target))
                        {
                            if (anyIndex < 0)
                                anyIndex = i;

                            if (currIndex <= i)
                                return i;
                            else noFoundCount++;
                            // Each app counts at most once, however many models match.
                            break;
                        }
                    }
                }
            }

            // Wraps to the earliest ready app only after three ready apps before the cursor; with
            // fewer, the cursor stays, so apps not cached yet still get their turn.
            if (noFoundCount > 2)
                return anyIndex;
            return currIndex;
        }

        public void Remove (CachedApp cachedApp)
        {
            // Cache paths come from the alias alone, so files are deleted only if no other entry
            // shares the alias.
            var isDeleteCached = true;
            for(int i = 0; i < Count; i++)
            {
                if(data[i] != cachedApp && data[i].alias == cachedApp.alias)
                {
                    isDeleteCached = false;
                    break;
                }
            }

            if(isDeleteCached)
            {
                cachedApp.DeleteImage();
                cachedApp.DeleteVideo();
            }
            data.Remove(cachedApp);
        }

        public void RemoveAt (int i)
        {
            // An out-of-range index is logged instead of thrown.
            try
            {
                data.RemoveAt(i);
            }
            catch(Exception e)
            {
                Utils.LogException (e, "OBTAVELTargetAd");
            }
        }

        public void SaveOnDisk ()
        {
            // Hit counts are saved as they are, and createDate is not changed here.
            var content = JsonUtility.ToJson (this);
            try
            {
                File.WriteAllText (Path.Combine(Application.temporaryCachePath, storageFileName + group), content);
            }
            catch(Exception e)
            {
                OBTAVEL.Utils.LogException (e, "OBTAVEL Target Ads save data to disk");
            }
        }
    }
}
