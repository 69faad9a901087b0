using System.Linq;
using System.Threading.Tasks;
using Core.Behaviour;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Core
{
    /// <summary>
    /// A loaded scene and the data it was opened with; runs the lifecycle of the scene's SceneBehaviours.
    /// </summary>
    public class SceneState
    {
        public string Name { get; }
        public SceneData Data { get; }
        public Scene Scene => SceneManager.GetSceneByName(Name);

        public SceneState(string name, SceneData data)
        {
            Name = name;
            Data = data ?? new SceneData();
        }

        private SceneBehaviour[] Behaviours => Scene.IsValid()
            ? Scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<SceneBehaviour>(true)).ToArray()
            : new SceneBehaviour[0];

        public void SetActive(bool active)
        {
            if (!Scene.IsValid()) return;
            foreach (var root in Scene.GetRootGameObjects())
            {
                root.SetActive(active);
            }
        }

        public async Task InitializeAsync()
        {
            foreach (var behaviour in Behaviours) await behaviour.InitializeAsync();
        }

        /// <summary>
        /// The scene is shown again only once every behaviour has loaded, so their Start runs after LoadAsync.
        /// </summary>
        public async Task LoadAsync()
        {
            foreach (var behaviour in Behaviours) await behaviour.LoadAsync(this);
            SetActive(true);
        }

        public async Task UnloadAsync()
        {
            foreach (var behaviour in Behaviours) await behaviour.UnloadAsync();
        }

        public async Task ReleaseAsync()
        {
            foreach (var behaviour in Behaviours) await behaviour.ReleaseAsync();
        }
    }
}
