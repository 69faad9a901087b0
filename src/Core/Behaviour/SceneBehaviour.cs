/*
 * Base for scene components, with four overridable async lifecycle hooks that complete immediately
 * by default. Process reports load progress to GameManager.GameScene and then awaits WaitFrame
 * before returning.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Core.Behaviour
{
    /// <summary>
    /// シーン用Behaviour
    /// </summary>
    public class SceneBehaviour : MonoBehaviour
    {
        public virtual Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task ReleaseAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task LoadAsync(SceneState state)
        {
            return Task.CompletedTask;
        }

        public virtual Task UnloadAsync()
        {
            return Task.CompletedTask;
        }

        public async Task Process(float percentage)
        {
            GameManager.GameScene.Process(percentage);
            await this.WaitFrame();
        }
    }
}
