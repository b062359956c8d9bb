// Stand-in for Unity's UnityEngine.SceneManagement: the scenes of the build settings are given by the start
// as the code that builds their objects, and LoadScene loads one through the stand-in's scene load.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive = 1
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> buildSettings = new Dictionary<string, Action>();

        /// <summary>
        /// Lists a scene in the build settings: <paramref name="build"/> makes its objects, as Runtime.LoadScene takes them.
        /// </summary>
        public static void AddToBuildSettings(string sceneName, Action build)
        {
            buildSettings[sceneName] = build;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (buildSettings.TryGetValue(sceneName, out Action build))
            {
                Runtime.LoadScene(build);
            }
            else
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            }
        }
    }
}
