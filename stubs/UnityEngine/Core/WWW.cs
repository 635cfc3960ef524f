// Stand-in for Unity (UnityEngine): WWW, offline: reads file:// addresses and fails any other with an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] data;

        /// <summary>
        /// Unity fetches in the background, but this reads the file at once in the constructor, so
        /// isDone is true and keepWaiting false from the start.
        /// </summary>
        public WWW(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (File.Exists(path))
                {
                    data = File.ReadAllBytes(path);
                }
                else
                {
                    error = "Couldn't open file " + path;
                }
            }
            else
            {
                error = "Cannot connect to destination host";
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public string error { get; private set; }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        public byte[] bytes
        {
            get { return data ?? new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}
