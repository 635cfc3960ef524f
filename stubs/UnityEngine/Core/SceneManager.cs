// Stand-in for Unity (UnityEngine.SceneManagement): scenes are setups the host registers (stand-in only) and loads by name or index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>
    /// Unlike Unity's Scene, this one carries only a name and a build index, with no path, isLoaded
    /// or IsValid.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static Scene active = new Scene(null, -1);

        public static void Register(string name, Action setup)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index >= 0)
            {
                scenes[index] = new KeyValuePair<string, Action>(name, setup);
            }
            else
            {
                scenes.Add(new KeyValuePair<string, Action>(name, setup));
            }
        }

        internal static void ResetState()
        {
            active = new Scene(null, -1);
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            // Build indices here follow the order of Register calls, where Unity takes them from
            // the scene list in the build settings.
            LoadScene(sceneBuildIndex >= 0 && sceneBuildIndex < scenes.Count ? scenes[sceneBuildIndex].Key : "#" + sceneBuildIndex, mode);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = Find(sceneName);
            if (index >= 0)
            {
                EngineLoop.AtEndOfFrame(() => Load(index, mode));
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(sceneBuildIndex >= 0 && sceneBuildIndex < scenes.Count ? scenes[sceneBuildIndex].Key : "#" + sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = Find(sceneName);
            if (index < 0)
            {
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.activate = () => Load(index, mode);
            EngineLoop.operations.Add(op);
            return op;
        }

        private static int Find(string sceneName)
        {
            int index = scenes.FindIndex(s => s.Key == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            }
            return index;
        }

        private static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in GameObject.all.ToArray())
                {
                    if (!g.isDestroyed && g.transform.parent == null && !g.dontDestroyOnLoad)
                    {
                        EngineLoop.DestroyNow(g);
                    }
                }
                active = new Scene(scenes[index].Key, index);
            }
            scenes[index].Value();
            EngineLoop.SendToAll("OnLevelWasLoaded", index);
        }
    }
}
