// Stand-in for Unity (UnityEngine): Resources, reading the Resources folder beside the binaries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".xml", ".txt", ".json", ".bytes" };
        private static readonly string[] AudioExtensions = { ".ogg", ".wav", ".mp3" };
        private static readonly string[] AudioFolders = { "Music" };

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        private static string FindFile(string path, string[] extensions)
        {
            return extensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
        }

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string text = FindFile(path, TextExtensions);
            if (type == null)
            {
                bool audio = FindFile(path, AudioExtensions) != null || AudioFolders.Contains(path.Split('/')[0]);
                type = text != null ? typeof(TextAsset) : audio ? typeof(AudioClip) : typeof(Texture2D);
            }
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                return text == null ? null : new TextAsset(File.ReadAllBytes(text)) { name = name };
            }
            // Any GameObject request returns a new empty template named after the path, whether or
            // not a file exists, while Unity returns null for a path it cannot find.
            if (type == typeof(GameObject))
            {
                GameObject template = new GameObject(name);
                template.isTemplate = true;
                template.dontDestroyOnLoad = true;
                return template;
            }
            // Other asset types also come back as a new empty instance with no check for a file,
            // where Unity gives null for a missing path.
            Type concrete = type == typeof(Texture) ? typeof(Texture2D) : Serializer.Concrete(type);
            if (concrete == null || typeof(Component).IsAssignableFrom(concrete))
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(concrete, true);
            asset.name = name;
            return asset;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(TextAsset));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).OfType<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return new Object[0];
            }
            List<Object> found = new List<Object>();
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                string ext = Path.GetExtension(file);
                if (TextExtensions.Contains(ext) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                {
                    found.Add(new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
                }
            }
            return found.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
