// Part of the stand-in for Unity's engine: Resources (text files under the resources folder, assets the host
// registered) and TextAsset.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] bytes)
        {
            mName = name;
            mBytes = bytes;
        }

        public string text { get { return Encoding.UTF8.GetString(mBytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return mBytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            if (EngineHost.sAssets.TryGetValue(path, out asset) && Object.Alive(asset))
                return asset;
            string dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            // Any file named after the path, whatever its extension, comes back as a TextAsset of
            // its bytes, unlike Unity, which loads images or prefabs as their own types.
            string[] files = Directory.GetFiles(dir, name + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                    return new TextAsset(name, File.ReadAllBytes(f));
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>
        /// Frees nothing, unlike Unity, which unloads unused assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }
}
