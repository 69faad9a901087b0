/*
 * Defines the sort and filter interfaces used by SortableRepeater, and Repeater, a DataBinder that
 * keeps one child RepeatItem per element of a bound collection. RebuildAsync reads the count,
 * reuses existing children in child order and instantiates or destroys items to match, giving each
 * item Target and its index. New items are initialized and then loaded, while reused ones are
 * unloaded and reloaded, and surplus ones are unloaded, released and destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Binding;
using Core.Selector;
using UnityEngine;

namespace Core.Repeater
{
    public interface ISortable
    {
        /// <summary>
        /// Returns the value to sort by for criterion key. SortableRepeater compares these values
        /// by subtraction.
        /// </summary>
        long SortOrder(int key);
    }

    public interface IFilterable
    {
        bool Filter(int key);
    }

    /// <summary>
    /// Repeats Prefab under itself once per element of the array or list bound to Target (or Target's value
    /// as a count), each item bound to "Target[index]".
    /// </summary>
    public class Repeater : DataBinder
    {
        public string Target;
        public RepeatItem Prefab;

        /// <summary>Existing items are rebound in order, missing ones created, extra ones released and destroyed.</summary>
        public override async Task RebuildAsync()
        {
            if (!Dirty)
                return;
            Dirty = false;
            DataBinding.Register(Target, this);
            // When Target is not a list, its value is taken as the item count, so a bound 3 gives
            // three items.
            var count = DataBinding.GetValue<IList>(Target, gameObject)?.Count ?? DataBinding.GetValue<int>(Target, gameObject);

            var index = 0;
            foreach (var item in Items())
            {
                // Every existing item is unloaded first. It is then either reloaded with its new
                // index or released and destroyed.
                await item.UnloadAsyncAll();
                if (index < count)
                {
                    item.Initialize(Target, index++);
                    await item.LoadAsyncAll();
                    var selectItem = item.GetComponent<SelectItem>();
                    if (selectItem != null)
                        selectItem.Initialize();
                }
                else
                {
                    await item.ReleaseAsyncAll();
                    Destroy(item.gameObject);
                }
            }
            for (; index < count; ++index)
            {
                // New items run InitializeAsyncAll before loading, a step that reused items skip.
                var item = Instantiate(Prefab, transform, false);
                item.Initialize(Target, index);
                await item.InitializeAsyncAll();
                await item.LoadAsyncAll();
            }
        }

        /// <summary>Unloads, releases and destroys every item.</summary>
        public async Task Clear()
        {
            foreach (var item in Items())
            {
                await item.UnloadAsyncAll();
                await item.ReleaseAsyncAll();
                Destroy(item.gameObject);
            }
        }

        private List<RepeatItem> Items()
        {
            var items = new List<RepeatItem>();
            foreach (Transform child in transform)
            {
                var item = child.GetComponent<RepeatItem>();
                if (item != null)
                    items.Add(item);
            }
            return items;
        }
    }
}
