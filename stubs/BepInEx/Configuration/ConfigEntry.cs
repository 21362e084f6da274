// Stand-in for BepInEx's ConfigEntry: the value a setting has after Bind.
namespace BepInEx.Configuration {
    public class ConfigEntry<T> {
        public T Value { get; }

        internal ConfigEntry(T value) {
            Value = value;
        }
    }
}
