// Stand-in for the Unity engine: the active scene is only a name; loading one changes the name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene s_active;

        public static Scene GetActiveScene()
        {
            return s_active;
        }

        public static void LoadScene(string sceneName)
        {
            s_active = new Scene { name = sceneName };
        }
    }
}
