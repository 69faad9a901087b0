/*
 * Keeps a UI Slider's range and value in step with three binding keys stored as strings. Each
 * non-empty key is registered with DataBinding so this binder hears about changes to it. Setters
 * and data changes mark the binder dirty, and RebuildAsync then reads min, max and value from
 * DataBinding and pushes them into the Slider. Going the other way, the listener added in Awake
 * writes the user's slider moves back through the value key.
 */
using System.Threading.Tasks;
using Core.Binding;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Binder
{
    [RequireComponent(typeof(Slider))]
    public class SliderBinder : DataBinder
    {
        private                 Slider  _slider    ;
        [SerializeField] private string  _minValue  ;
        [SerializeField] private string  _maxValue  ;
        [SerializeField] private string  _value     ;

        /// <summary>
        /// The Slider is fetched once and cached; Unity's boolean check on _slider also refetches
        /// it if the cached component was destroyed.
        /// </summary>
        public Slider Slider => _slider ? _slider : _slider = GetComponent<Slider>();
        public string MinValue
        {
            get => _minValue;
            set
            {
                // Assigning the same key again does nothing, so it is not registered twice and no
                // rebuild is triggered.
                if (_minValue == value)
                    return;
                _minValue = value;
                // The new key is registered so that later changes to its data reach this binder,
                // and it is marked dirty so the next rebuild reads the new key.
                DataBinding.Register(_minValue, this);  
                SetDirty(true);
            }
        }

        public string MaxValue
        {
            
            get => _maxValue;
            set
            {
                if (_maxValue == value)
                    return;
                _maxValue = value;
                DataBinding.Register(_maxValue, this);  
                SetDirty(true);
            }
        }
        public string Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;
                _value = value;
                DataBinding.Register(_value, this);  
                SetDirty(true);
            }
        }

        protected void Awake()
        {
            // Every slider change, including one caused by RebuildAsync setting Slider.value, is
            // written back to the value key with this GameObject as context.
            Slider.onValueChanged.AddListener(value =>
            {
                DataBinding.SetValue(_value, value, this.gameObject);
            }               );
            // Only non-empty keys are registered at start; the property setters register any key
            // assigned later.
            if (! string.IsNullOrEmpty(_minValue))
            {
                DataBinding.Register(_minValue, this);  
            }

            if (! string.IsNullOrEmpty(_maxValue))
            {
                DataBinding.Register(_maxValue, this);  
            }

            if (! string.IsNullOrEmpty(_value))
            {
                DataBinding.Register(_value, this);  
            }
        }

        public override Task RebuildAsync()
        {
            // If neither a key nor its bound data has changed since the last rebuild, the slider
            // is left as it is.
            if (Dirty == false)
                return Task.CompletedTask;
            // Min and max are applied before value, so the value is clamped to the new range
            // rather than the old one. The value is read first: a range clamping the slider's old
            // value raises onValueChanged, which would write that over the bound value.
            var value = DataBinding.GetValue<float>(_value, this.gameObject);
            if (string.IsNullOrEmpty(_minValue) == false)
            {
                Slider.minValue = DataBinding.GetValue<float>(_minValue, this.gameObject);
            }
            if (string.IsNullOrEmpty(_maxValue) == false)
            {
                Slider.maxValue = DataBinding.GetValue<float>(_maxValue, this.gameObject);
            }
            if (string.IsNullOrEmpty(_value) == false)
            {
                Slider.value = value;
            }
            // Dirty is cleared only after all three slider properties have been applied.
            Dirty = false;
            return Task.CompletedTask;
        }
    }
}
