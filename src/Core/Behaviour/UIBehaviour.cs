/*
 * Base for UI components, with overridable asynchronous initialize, release, load and unload hooks
 * that return a completed task unless a subclass overrides them.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Core.Behaviour
{
    /// <summary>
    /// UI用Behaviour
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
        public virtual Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task ReleaseAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task LoadAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task UnloadAsync()
        {
            return Task.CompletedTask;
        }
    }
}
