// Part of the stand-in for Unity's engine: WWW, reading local files only (any other address fails).
// The game only checks that the file is there, so the content is not kept.
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        private readonly int mFrame;
        private readonly string mError;

        public WWW(string url)
        {
            mFrame = Time.frameCount;
            string path = url.StartsWith("file://") ? url.Substring(7) : url.Contains("://") ? null : url;
            if (path == null)
                mError = "Cannot connect to destination host";
            else if (!File.Exists(path))
                mError = "Couldn't open file " + path;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        // Done one frame after it was made.
        public bool isDone { get { return Time.frameCount > mFrame; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? mError : null; } }
    }
}
