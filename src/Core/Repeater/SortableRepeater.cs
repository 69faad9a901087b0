/*
 * Repeater that sorts and filters the bound array before building items, reading the sort
 * criterion, direction and filter from three more bindings. It keeps the largest array seen, so a
 * shorter filtered array written back to Target does not lose elements. A rebuild is skipped when
 * the criterion, direction, filter and length match the previous run. The object is kept inactive
 * while items are rebuilt.
 */
using System;
using System.Collections.Generic;
using Core.Binding;
using UnityEngine;
using System.Threading.Tasks;
using Core.Selector;

namespace Core.Repeater
{
    /// <summary>
    /// 並び替え可能
    /// ソート、文字列
    /// </summary>
    public class SortableRepeater : Repeater
    {
        // 並び替えキー
        public string OrderBy;
        // 並び替え順
        public string OrderDirection;
        // 絞り込み
        public string FilterBy;

        // filterByに左右されない配列
        public Array _originalArray;

        /// <summary>
        /// Forgetting the stored array and length makes the next rebuild take Target's current
        /// array and rebuild the items. RebuildAsync still returns early unless Dirty is set, and
        /// since the method is async void, callers cannot await it.
        /// </summary>
        public async void Reset(bool redraw = true)
        {
            _originalArray = null;
            _arrayLength = -1;

            if (redraw)
                await RebuildAsync();
        }

        // 並び順を記録
        private int _orderBy = -999;
        /// <summary>
        /// The value -999 marks that there was no previous run, so the first rebuild is not skipped
        /// unless the bindings also return -999.
        /// </summary>
        private int _orderDirection = -999;
        private int _filterBy = -999;
        private int _arrayLength = -1;

        public override async Task RebuildAsync()
        {
            if (!Dirty)
                return;
            Dirty = false;

            // 更新中フラグ
            gameObject.SetActive(false);

            DataBinding.Register(Target, this);
            DataBinding.Register(OrderBy, this);
            DataBinding.Register(OrderDirection, this);
            DataBinding.Register(FilterBy, this);

            var orderBy = DataBinding.GetValue<int>(OrderBy, gameObject);
            var orderDirection = DataBinding.GetValue<int>(OrderDirection, gameObject);
            var filterBy = DataBinding.GetValue<int>(FilterBy, gameObject);

            var arr = DataBinding.GetValue<Array>(Target, gameObject);

            // arrayが小さくなった場合は本来の大きさを保存
            if (_originalArray == null || _originalArray.Length < arr.Length)
            {
                // Target's array is at least as long as the stored one, so it becomes the new
                // reference.
                _originalArray = arr;
            } else
            {
                // Target holds a shorter array, for example after filtering, so the stored one is
                // used instead. With 10 elements stored and 4 written back, the next run sorts all
                // 10 again.
                arr = _originalArray;
            }

            // ソートキーと配列の長さに変化がなかった場合はスキップ
            if (orderBy == _orderBy && orderDirection == _orderDirection && filterBy == _filterBy && _arrayLength == arr?.Length)
            {
                // Nothing has changed since the last build, so items are left as they are and the
                // object is reactivated.
                gameObject.SetActive(true);
                return;
            }

            _orderBy = orderBy;
            _orderDirection = orderDirection;
            _filterBy = filterBy;
            _arrayLength = arr?.Length ?? -1;

            var count = 0;

            if (arr != null)
            {
                if (arr is ISortable[] arrayForOrder)
                {
                    // A direction of 0 sorts descending and any other value sorts ascending. For
                    // keys 5 and 2, the descending comparer gives sign(2−5)=−1, so 5 comes first.
                    // The sort works in place, which also reorders the stored array.
                    var compareFunc = (orderDirection == 0)
                        ? Comparer<ISortable>.Create((a, b) => Math.Sign(b.SortOrder(orderBy) - a.SortOrder(orderBy)))
                        : Comparer<ISortable>.Create((a, b) => Math.Sign(a.SortOrder(orderBy) - b.SortOrder(orderBy)));
                    Array.Sort(arr, compareFunc);
                }
                // A negative filter value turns filtering off. FindAll builds a new, shorter array
                // and leaves the stored one whole.
                if (filterBy >= 0 && arr is IFilterable[] arrayForFilter)
                {
                    arr = Array.FindAll(arrayForFilter, x => x.Filter(filterBy));
                }

                // The result is written back to Target so that the item at index i binds to the
                // element at position i.
                DataBinding.SetValue(Target, arr, gameObject);
                count = arr.Length;
            } else
            {
                // Without an array, Target is read as an item count, as in Repeater.
                count = DataBinding.GetValue<int>(Target, gameObject);
            }

            if (count > 0)
            {
                var index = 0;
                foreach (Transform child in transform)
                {
                    var repeatItem = child.GetComponent<RepeatItem>();
                    if (repeatItem == null)
                        continue;
                    await repeatItem.UnloadAsyncAll();

                    if (index < count)
                    {
                        repeatItem.Initialize(Target, index++);
                        await repeatItem.LoadAsyncAll();
                        var selectItem = repeatItem.GetComponent<SelectItem>();
                        if (selectItem != null)
                        {
                            selectItem.Initialize();
                        }
                        // Reused items are also activated here.
                        repeatItem.gameObject.SetActive(true);
                    } else
                    {
                        await repeatItem.ReleaseAsyncAll();
                        Destroy(repeatItem.gameObject);
                    }
                }

                for (; index < count; ++index)
                {
                    var repeatItem = Instantiate(Prefab, transform, false);
                    repeatItem.Initialize(Target, index);

                    await repeatItem.InitializeAsyncAll();
                    await repeatItem.LoadAsyncAll();
                }
            } else
            {
                // A count of zero or less removes every item.
                await Clear();
            }

            // 更新完了
            gameObject.SetActive(true);
            return;
        }


    }
}
