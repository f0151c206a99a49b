// Stand-in for UnityEngine.SceneManagement (Unity engine core): SceneManager and Scene. Scenes are built in code by
// Engine.SceneLoader; LoadScene is carried out by Engine.Step at the end of the frame.
namespace UnityEngine.SceneManagement {
    public struct Scene {
        private readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName; } }
    }

    public static class SceneManager {
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }

        public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneName); }
    }
}
