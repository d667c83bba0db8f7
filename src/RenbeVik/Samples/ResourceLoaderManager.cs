/*
 * Caches sprites and WWW downloads in memory by url, and collects the callbacks waiting on each
 * url. PushToQueue adds a caller to a url's queue and returns true only when no queue for that url
 * is pending. DispathQueue hands one result to all waiting callbacks and ends that queue.
 * DownloadSpriteCustom goes through DownloadFileUtil and builds a sprite from the texture only the
 * first time a url succeeds; later successes of that url reuse the stored sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenbeVik.Samples
{
    /// <summary>
    /// Keeps downloaded sprites and finished downloads in memory, and the callbacks waiting for
    /// each url, so that one url is downloaded once however many cells ask for it.
    /// </summary>
    public class ResourceLoaderManager : Singleton<ResourceLoaderManager>
    {
        Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        Dictionary<string, WWW> wwws = new Dictionary<string, WWW>();
        Dictionary<string, List<System.Action<ExtraInfoDownload>>> queue = new Dictionary<string, List<System.Action<ExtraInfoDownload>>>();

        public Sprite GetMemorySprite(string url)
        {
            Sprite sp;
            return sprites.TryGetValue(url, out sp) ? sp : null;
        }

        public void DownloadSpriteCustom(string url, System.Action<CustomSpriteData> callback)
        {
            DownloadFileUtil.Instance.OnDownloadFile(url, info =>
            {
                // A failed download dispatches null.
                if (info == null) {
                    if (callback != null) callback(null);
                    return;
                }
                var sp = GetMemorySprite(url);
                if (sp == null) {
                    Texture2D tex = info.www.texture;
                    // The sprite covers the whole texture and pivots at its centre; for a 256x128
                    // texture the rect is (0, 0, 256, 128).
                    sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    // Stored so that a later success for the same url skips Sprite.Create and
                    // gives callers the same sprite.
                    sprites[url] = sp;
                }
                if (callback != null) callback(new CustomSpriteData { url = url, sprite = sp });
            }, null, 3.0f);
        }

        /// <summary>Queues the callback; true only for the first pending request of the url.</summary>
        public bool PushToQueue(string url, System.Action<ExtraInfoDownload> callback)
        {
            List<System.Action<ExtraInfoDownload>> list;
            if (queue.TryGetValue(url, out list)) {
                list.Add(callback);
                return false;
            }
            queue[url] = new List<System.Action<ExtraInfoDownload>> { callback };
            return true;
        }

        public WWW GetWWW(string url)
        {
            WWW w;
            return wwws.TryGetValue(url, out w) ? w : null;
        }

        public void AddWWW(string url, WWW www)
        {
            // A second WWW for the same url replaces the first.
            wwws[url] = www;
        }

        public void DispathQueue(string url, ExtraInfoDownload info)
        {
            List<System.Action<ExtraInfoDownload>> list;
            if (!queue.TryGetValue(url, out list)) return;
            // The queue is removed before any callback runs, so a callback that pushes the same
            // url again starts a new queue and gets true from PushToQueue.
            queue.Remove(url);
            foreach (var callback in list) {
                if (callback != null) callback(info);
            }
        }
    }
}
