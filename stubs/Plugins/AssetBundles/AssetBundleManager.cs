// Stands in for Unity's AssetBundleManager as this game customised it (download events). A chapter's
// bundle holds that chapter's level scenes. The source URL is a folder on this machine ("file://..."
// or a path): bundles are "downloaded" when it exists. Any other address gives a download error.
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MessageEventArgs : EventArgs
{
    public string Message { get; private set; }

    public MessageEventArgs(string message)
    {
        Message = message;
    }
}

public class WWWEventArgs : EventArgs
{
    public WWW Value { get; private set; }

    public WWWEventArgs(WWW value)
    {
        Value = value;
    }
}

namespace AssetBundles
{
    public static class Utility
    {
        // The game ships for Android (its stores, ads and expansion files are Android's).
        public static string GetPlatformName()
        {
            return "Android";
        }
    }

    // Yieldable in coroutines: each MoveNext steps the operation until it is done.
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        protected string mError;

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            Step();
            return !IsDone();
        }

        public void Reset()
        {
        }

        protected virtual void Step()
        {
        }

        public abstract bool IsDone();

        public string GetDownloadingError()
        {
            return mError;
        }

        public virtual AsyncOperation GetAsyncOperation()
        {
            return null;
        }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        public AssetBundleLoadManifestOperation(string manifestName)
        {
            mError = AssetBundleManager.CheckSource(manifestName);
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    // Downloads the bundle over one frame (StartDownload, then EndDownload or DownloadError; the WWW
    // gives the popup its progress), then loads the level.
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        private string mBundle;
        private string mLevel;
        private bool mAdditive;
        private bool mAllowSceneActivation;
        private WWWEventArgs mDownload;
        private AsyncOperation mOperation;

        public AssetBundleLoadLevelOperation(string bundle, string level, bool isAdditive, bool allowSceneActivation)
        {
            mBundle = bundle;
            mLevel = level;
            mAdditive = isAdditive;
            mAllowSceneActivation = allowSceneActivation;
        }

        protected override void Step()
        {
            if (mDownload == null)
            {
                mDownload = new WWWEventArgs(new WWW(AssetBundleManager.SourceURL + mBundle));
                AssetBundleManager.OnStartDownload(mDownload);
                return;
            }
            if (mOperation != null || mError != null)
            {
                return;
            }
            mError = AssetBundleManager.CheckSource(mBundle);
            if (mError != null)
            {
                AssetBundleManager.OnDownloadError(new MessageEventArgs(mError));
                return;
            }
            AssetBundleManager.OnEndDownload(mDownload);
            mOperation = SceneManager.LoadSceneAsync(mLevel, mAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            mOperation.allowSceneActivation = mAllowSceneActivation;
        }

        // A load held back from activation is done once loaded (progress stops at 0.9 until activation).
        public override bool IsDone()
        {
            return mError != null || (mOperation != null && (mOperation.isDone || mOperation.progress >= 0.9f));
        }

        public override AsyncOperation GetAsyncOperation()
        {
            return mOperation;
        }
    }

    public static class AssetBundleManager
    {
        private static string sSourceURL;

        internal static string SourceURL { get { return sSourceURL; } }

        public static event EventHandler<WWWEventArgs> StartDownload;
        public static event EventHandler<WWWEventArgs> EndDownload;
        public static event EventHandler<MessageEventArgs> DownloadError;

        public static void SetSourceAssetBundleURL(string url)
        {
            sSourceURL = url;
        }

        public static AssetBundleLoadManifestOperation Initialize()
        {
            return CreateManifestOperation(Utility.GetPlatformName());
        }

        public static AssetBundleLoadManifestOperation CreateManifestOperation(string manifestName)
        {
            return new AssetBundleLoadManifestOperation(manifestName);
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string bundle, string level, bool isAdditive, bool allowSceneActivation = true)
        {
            return new AssetBundleLoadLevelOperation(bundle, level, isAdditive, allowSceneActivation);
        }

        // Null when the source is a folder on this machine, else the download error.
        internal static string CheckSource(string bundle)
        {
            string path = sSourceURL ?? "";
            if (path.StartsWith("file://"))
            {
                path = new Uri(path).LocalPath;
            }
            else if (path.Contains("://"))
            {
                return string.Format("Failed downloading bundle {0} from {1}: the address is not on this machine", bundle, sSourceURL);
            }
            if (path.Length == 0 || !Directory.Exists(path))
            {
                return string.Format("Failed downloading bundle {0} from {1}: no such folder", bundle, sSourceURL);
            }
            return null;
        }

        internal static void OnStartDownload(WWWEventArgs e) { if (StartDownload != null) StartDownload(null, e); }
        internal static void OnEndDownload(WWWEventArgs e) { if (EndDownload != null) EndDownload(null, e); }
        internal static void OnDownloadError(MessageEventArgs e) { if (DownloadError != null) DownloadError(null, e); }
    }
}
