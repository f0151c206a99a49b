// Stand-in for UnityEngine.SceneManagement (Unity engine core): SceneManager. Scenes are built in code by
// Engine.SceneLoader; LoadScene is carried out by Engine.Step at the end of the frame.
namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
    }
}
