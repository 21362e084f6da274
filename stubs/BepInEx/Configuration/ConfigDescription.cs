// Stand-in for BepInEx's ConfigDescription: a setting's description and the values it accepts.
namespace BepInEx.Configuration {
    public class ConfigDescription {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }
}
