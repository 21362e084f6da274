// Stand-in for BepInEx's AcceptableValueBase: brings a setting's value into what it accepts.
namespace BepInEx.Configuration {
    public abstract class AcceptableValueBase {
        public abstract object Clamp(object value);
    }
}
