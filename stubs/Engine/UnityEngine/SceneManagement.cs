// Stand-in for UnityEngine.SceneManagement (engine not available here); scenes are built by builders the host registers.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineLoop.activeScene);
        public static void LoadScene(string sceneName) => EngineLoop.LoadScene(sceneName);
    }
}
