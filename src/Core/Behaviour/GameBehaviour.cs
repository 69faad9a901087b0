/*
 * Base MonoBehaviour that gives overridable title and home scene names and asynchronous hooks for
 * load, fast load and reload start and end. Each hook returns an already completed task unless a
 * subclass overrides it.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Core.Behaviour
{
    public class GameBehaviour : MonoBehaviour
    {
        public virtual string TitleSceneName { get { return "Title"; } }
        public virtual string HomeSceneName { get { return "Top"; } }

        public virtual Task OnLoadStart()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnLoadEnd()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnFastLoadStart()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnFastLoadEnd()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnReloadStart()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnReloadEnd()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Receives load progress. SceneBehaviour.Process forwards its percentage here through
        /// GameManager.GameScene. It does nothing unless overridden.
        /// </summary>
        public virtual void Process(float percentage)
        {
        }
    }
}
