/*
 * Shows a bound value as text on a UI Text component, optionally passing it through a named string
 * filter. The filters live in a static registry shared by every ValueBinder. Setting Value marks
 * the binder dirty. RebuildAsync then registers the key, reads its value, converts it with
 * ToString, applies the filter if one is registered, and writes the result to the Text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Binding;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Binder
{
    [RequireComponent(typeof(Text))]
    public class ValueBinder : DataBinder
    {
        private                 Text                            _text           ;
        [SerializeField] private string                          _value          ;
        [SerializeField] private string                          _filter         ;
        /// <summary>
        /// Because the registry is static, a filter registered once applies to every ValueBinder
        /// that names it.
        /// </summary>
        private static           Dictionary<string,Func<string,string>> _filters = new Dictionary<string, Func<string, string>>();
        
        public static void RegisterFilter(string filterName, Func<string,string> filter)
        {
            // Registering an existing name replaces its filter instead of throwing.
            _filters[filterName] = filter;
        }
        public static void UnregisterFilter(string filterName)
        {
            _filters.Remove(filterName);
        }
        public string Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;
                _value = value;
                SetDirty(true);
            }
        }

        
        #region DataBinder

        
        public override Task RebuildAsync()
        {
            if (Dirty == false)
                return Task.CompletedTask;
            // Dirty is cleared before the work, so a later change during the rebuild can mark the
            // binder dirty again.
            Dirty = false;
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            // The key is registered on each rebuild, which covers a key just assigned through
            // Value.
            DataBinding.Register(Value, this);
            var text = DataBinding.GetValue(Value).ToString();
            // When the filter name is empty or not registered, the raw text is shown unchanged.
            if (!string.IsNullOrEmpty(_filter) && _filters.ContainsKey(_filter))
            {
                text = _filters[_filter](text);
            }

            _text.text = text;
            return Task.CompletedTask;
        }

        #endregion
    }
}
