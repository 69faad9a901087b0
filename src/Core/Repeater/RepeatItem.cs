// Data binding kit: one child of a Repeater, bound to one element of the repeater's target.
using System;
using System.Threading.Tasks;
using Core.Behaviour;
using Core.Binding;
using UnityEngine;

namespace Core.Repeater
{
    public class RepeatItem : MonoBehaviour
    {
        // Not serialized: a copy of the prefab starts unbound.
        private string _target;
        private int _index;

        /// <summary>The path of this item's element, "target[index]"; what "@" means for the binders under it.</summary>
        internal string Element => _target == null ? null : _target + "[" + _index + "]";

        /// <summary>Binds this item to element index of target and marks every binder under it dirty.</summary>
        public void Initialize(string target, int index)
        {
            _target = target;
            _index = index;
            foreach (var binder in GetComponentsInChildren<DataBinder>(true))
                binder.SetDirty(true);
        }

        public Task InitializeAsyncAll() => RunAll(behaviour => behaviour.InitializeAsync());

        public Task LoadAsyncAll() => RunAll(behaviour => behaviour.LoadAsync());

        public Task UnloadAsyncAll() => RunAll(behaviour => behaviour.UnloadAsync());

        /// <summary>Also deactivates the item, so its binders stop rebuilding before the deferred Destroy.</summary>
        public async Task ReleaseAsyncAll()
        {
            await RunAll(behaviour => behaviour.ReleaseAsync());
            gameObject.SetActive(false);
        }

        /// <summary>Runs the step on every UIBehaviour under this item, inactive ones too, one after another.</summary>
        private async Task RunAll(Func<UIBehaviour, Task> step)
        {
            foreach (var behaviour in GetComponentsInChildren<UIBehaviour>(true))
                await step(behaviour);
        }
    }
}
