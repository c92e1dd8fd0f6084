// Stand-in for UnityEngine.SceneManagement: a scene load destroys what is not kept with
// DontDestroyOnLoad and builds the roots the host was told the scene holds.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string m_name;
        public string name { get { return m_name; } }
        public bool IsValid() { return !string.IsNullOrEmpty(m_name); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { m_name = Host.ActiveScene }; }

        public static void LoadScene(string sceneName) { Host.LoadScene(sceneName); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.LoadScene(sceneName); }

        /// <summary>Loads over a few frames; null (with an error) for a scene that was never defined, as in Unity.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Host.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            Debug.Log("LoadSceneAsync: " + sceneName);
            return new AsyncOperation(3, () => Host.LoadScene(sceneName));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
    }
}
