/*
 * Provides two singleton base classes and a downloader that fetches URLs with WWW, reports
 * progress, and retries after stalls or errors. DownloadFileUtil registers each request with
 * ResourceLoaderManager.PushToQueue and starts a download coroutine only when that call returns
 * true. Finished results, whether stored earlier or newly downloaded, go out through DispathQueue,
 * which receives null once the retries run out. The coroutine first reuses a WWW the manager
 * already holds for the URL; otherwise it downloads the file and stores the result with AddWWW.
 */
using System.Collections;
using UnityEngine;

namespace RenbeVik.Samples
{
    /// <summary>
    /// Creates one T with new() on first access; Instance and instance share the same field.
    /// </summary>
    public abstract class Singleton<T> where T : new()
    {
        private static T singleton;
        protected Singleton() { }

        public static T Instance
        {
            get { if (singleton == null) singleton = new T(); return singleton; }
        }

        public static T instance
        {
            get { if (singleton == null) singleton = new T(); return singleton; }
        }

    }

    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T singleton;
        public static bool IsInstanceValid()
        {
            return singleton != null;
        }

        /// <summary>
        /// Unity calls Reset when the component is added in the editor, which renames the object
        /// after the type.
        /// </summary>
        void Reset()
        {
            name = typeof(T).Name;
        }

        public static T Instance
        {
            get
            {
                if (singleton == null) {
                    // Unity's == treats destroyed objects as null, so a destroyed instance is
                    // looked up again or recreated on the next access.
                    singleton = (T)FindObjectOfType(typeof(T));
                    if (singleton == null) {
                        GameObject obj = new GameObject();
                        obj.name = "[@" + typeof(T).Name + "]";
                        singleton = obj.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }

        public static T instance
        {
            get
            {
                if (singleton == null) {
                    singleton = (T)FindObjectOfType(typeof(T));
                    if (singleton == null) {
                        GameObject obj = new GameObject();
                        obj.name = "[@" + typeof(T).Name + "]";
                        singleton = obj.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }
    }

    public class CustomSpriteData
    {
        public Sprite sprite;
        public string url;
    }

    /// <summary>
    /// Passed to the queued callbacks: the WWW, the seconds spent in stalled waits, and how many
    /// retries were made.
    /// </summary>
    public class ExtraInfoDownload
    {
        public WWW www;
        public float timeDownload;
        public int retryTime;

        public ExtraInfoDownload(WWW _www, float _timeDownload, int _retryTime)
        {
            www = _www;
            timeDownload = _timeDownload;
            retryTime = _retryTime;
        }
    }

    public class DownloadFileUtil : SingletonMono<DownloadFileUtil>
    {
        public void OnDownloadFile(string url, System.Action<ExtraInfoDownload> resultCallback, System.Action<float> processCallback, float secondTimeout, int maxRetry = 3)
        {
            // A null or empty URL is ignored and no callback is called. A negative timeout becomes
            // one second.
            if (string.IsNullOrEmpty(url)) return;
            if (secondTimeout < 0) secondTimeout = 1.0f;
            // A download coroutine starts only when PushToQueue returns true; otherwise nothing is
            // started here.
            if (ResourceLoaderManager.Instance.PushToQueue(url, resultCallback)) {
                StartCoroutine(OnDownloadFileRoutine(url, processCallback, secondTimeout, maxRetry));
            }

        }

        IEnumerator OnDownloadFileRoutine(string url, System.Action<float> processCallback, float secondTimeout, int maxRetry, int retryCount = 0)
        {
            WWW w = null;
            float timeDownload = 0;
            // A WWW already stored for this URL is handed out at once, with zero time and full
            // progress.
            w = ResourceLoaderManager.Instance.GetWWW(url);
            if (w != null) {
                ResourceLoaderManager.Instance.DispathQueue(url, new ExtraInfoDownload(w, 0, retryCount));
                if (processCallback != null) { processCallback(1.0f); }
                yield break;
            }
            w = new WWW(url);
            float cachePercent = 0;
            int unDownLoadStep = 0;
            bool isFailDownload = false;
            while (!w.isDone) {
                // Progress changed, so it is reported and the stall counter is reset.
                if (Mathf.Abs(cachePercent - w.progress) > 0) {
                    cachePercent = w.progress;
                    unDownLoadStep = 0;
                    if (processCallback != null) { processCallback(cachePercent); }
                }
                else {
                    unDownLoadStep++;
                    // Each unchanged check waits 0.1 s, so the limit is 10 * secondTimeout checks:
                    // with a 2 s timeout, the 21st unchanged check fails, about 2 s without
                    // progress.
                    if (unDownLoadStep > 10.0f * secondTimeout) {
                        isFailDownload = true;
                        break;
                    }
                    else {
                        if (processCallback != null) { processCallback(cachePercent); }
                        yield return new WaitForSeconds(0.1f);
                        timeDownload += 0.1f;
                    }
                }
                // An error flags failure, but the loop still ends only on isDone or a stall.
                if (!string.IsNullOrEmpty(w.error)) {
                    isFailDownload = true;
                }
                yield return null;
            }
            if (isFailDownload) {
                // The failed WWW is disposed before the retry creates a new one.
                w.Dispose();
                RetryAttempDownloadFile(url, processCallback, secondTimeout, maxRetry, retryCount);
            }
            else {
                ResourceLoaderManager.Instance.AddWWW(url, w);
                ResourceLoaderManager.Instance.DispathQueue(url, new ExtraInfoDownload(w, timeDownload, retryCount));
            }

        }

        public void RetryAttempDownloadFile(string url, System.Action<float> processCallback, float secondTimeout, int maxRetry, int retryCount)
        {
            // retryCount starts at 0, so maxRetry 3 allows four attempts in all before
            // DispathQueue gets null.
            if (retryCount < maxRetry) {
                retryCount++;
                StartCoroutine(OnDownloadFileRoutine(url, processCallback, secondTimeout, maxRetry, retryCount));
            }
            else {
                ResourceLoaderManager.Instance.DispathQueue(url, null);
            }

        }
    }
}
