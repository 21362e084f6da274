// Stand-in for BepInEx's AcceptableValueRange: a value outside [min, max] is clamped to it.
using System;

namespace BepInEx.Configuration {
    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable {
        public T MinValue { get; }
        public T MaxValue { get; }

        public AcceptableValueRange(T minValue, T maxValue) {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override object Clamp(object value) {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }
    }
}
