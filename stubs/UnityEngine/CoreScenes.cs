// Stand-in for Unity's scene management: the build settings are the scenes the host registers, each built by
// its builder when loaded; loads and unloads finish on a later frame.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneInfo m_Info;
        internal Scene(SceneInfo info) { m_Info = info; }
        public string name => m_Info?.name;
        /// <summary>
        /// Every path is built from the name under a fixed folder, whereas Unity returns the
        /// scene's real asset path.
        /// </summary>
        public string path => m_Info == null ? "" : SceneUtility.PathOf(m_Info.name);
        public int buildIndex => m_Info?.buildIndex ?? -1;
        public bool isLoaded => m_Info != null && m_Info.loaded;
        public int rootCount => m_Info?.roots.Count ?? 0;
        public bool IsValid() => m_Info != null;

        public GameObject[] GetRootGameObjects()
        {
            if (m_Info == null) throw new ArgumentException("The scene is invalid.");
            return m_Info.roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Info == b.m_Info;
        public static bool operator !=(Scene a, Scene b) => a.m_Info != b.m_Info;
        public override bool Equals(object o) => o is Scene s && s.m_Info == m_Info;
        public override int GetHashCode() => m_Info?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.s_Scenes.Count(s => s != Engine.s_DontDestroy);
        public static int sceneCountInBuildSettings => Engine.s_Registered.Count;
        public static Scene GetActiveScene() => new Scene(Engine.s_Active);
        public static Scene GetSceneAt(int index) => new Scene(Engine.s_Scenes.Where(s => s != Engine.s_DontDestroy).ElementAt(index));
        public static Scene GetSceneByName(string name) => new Scene(Engine.s_Scenes.FirstOrDefault(s => s.name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.s_Active = scene.m_Info;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (Engine.s_Registered.All(r => r.name != sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return Engine.Schedule(() =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (var s in Engine.s_Scenes.Where(s => s != Engine.s_DontDestroy).ToArray()) Engine.UnloadScene(s);
                var info = Engine.BuildScene(sceneName);
                if (mode == LoadSceneMode.Single) Engine.s_Active = info;
                Engine.WakeScene(info);
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) throw new ArgumentException("Scene to unload is invalid");
            var info = scene.m_Info;
            return Engine.Schedule(() => Engine.UnloadScene(info));
        }
    }

    public static class SceneUtility
    {
        internal static string PathOf(string name) => "Assets/Scenes/" + name + ".unity";

        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < Engine.s_Registered.Count ? PathOf(Engine.s_Registered[buildIndex].name) : "";
    }
}
