// Stand-in for UnityEngine.SceneManagement: scenes are the builders the start registers with Host.RegisterScene
// (build index = registration order). A load asked for during a frame happens at that frame's end (see Host).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string _name;
        internal int _index;
        public string name => _name;
        public int buildIndex => _index;
        /// <summary>
        /// Only the active scene counts as loaded here, so an additively loaded scene that is not
        /// active reports false, unlike Unity.
        /// </summary>
        public bool isLoaded => _name != null && _name == Host.ActiveSceneName;
        public bool IsValid() => _name != null;
        /// <summary>
        /// Equality compares names only, while Unity compares scene handles.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) => a._name == b._name;
        public static bool operator !=(Scene a, Scene b) => a._name != b._name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => Host._sceneOrder.Count;

        public static Scene GetActiveScene() => Host.SceneOf(Host.ActiveSceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.RequestLoad(sceneName, mode, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(Host.SceneName(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation(false);
            Host.RequestLoad(sceneName, mode, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(Host.SceneName(sceneBuildIndex), mode);

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                try { h(scene, mode); } catch (System.Exception e) { Debug.LogException(e); }
        }
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
