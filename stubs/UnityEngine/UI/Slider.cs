// Stand-in for Unity's UnityEngine.UI.Slider: keeps value clamped to [minValue, maxValue] and raises
// onValueChanged when it changes (also when a new range moves it).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Every setter goes through Set, which clamps the value into the current range and raises
    /// onValueChanged only when the clamped value actually changes.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        private float _minValue;
        private float _maxValue = 1f;
        private float _value;

        public float minValue
        {
            get => _minValue;
            set
            {
                if (_minValue == value) return;
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                if (_maxValue == value) return;
                _maxValue = value;
                Set(_value);
            }
        }

        public float value
        {
            get => _value;
            set => Set(value);
        }

        private void Set(float input)
        {
            float clamped = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == clamped) return;
            _value = clamped;
            onValueChanged.Invoke(clamped);
        }
    }
}
