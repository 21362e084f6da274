// Stand-in for BepInEx's ConfigFile: Bind takes a setting's value from the .cfg file, else its
// default, and writes the file again with every bound setting so a user can edit it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration {
    public class ConfigFile {
        private readonly string path;
        // "Section.Key" to the text the file held when it was opened.
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();
        private readonly List<(string Section, string Key, string Description, string Text)> bound =
            new List<(string, string, string, string)>();

        public ConfigFile(string path) {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path)) {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && equals > 0) {
                    saved[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description) {
            T value = defaultValue;
            if (saved.TryGetValue(section + "." + key, out string text)) {
                // A value that can't be read leaves the default in place.
                try { value = (T)Parse(text, typeof(T)); } catch (Exception) { }
            }
            if (description.AcceptableValues != null) value = (T)description.AcceptableValues.Clamp(value);
            // Each Bind appends an entry, so binding one key twice writes it twice in this stub;
            // BepInEx returns the entry already bound.
            bound.Add((section, key, description.Description, Write(value)));
            Save();
            return new ConfigEntry<T>(value);
        }

        private void Save() {
            var file = new StringBuilder();
            foreach (string section in bound.Select(entry => entry.Section).Distinct()) {
                file.AppendLine($"[{section}]");
                foreach (var entry in bound.Where(entry => entry.Section == section)) {
                    // Only the description comes before each key here; BepInEx's file also has
                    // comment lines for the setting's type and default value.
                    file.AppendLine().AppendLine("## " + entry.Description).AppendLine($"{entry.Key} = {entry.Text}");
                }
                file.AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, file.ToString());
        }

        // Floats are written and read in the invariant culture, so a file reads the same anywhere.
        private static string Write(object value) {
            switch (value) {
                case Color c: return string.Join(", ", new[] { c.r, c.g, c.b, c.a }.Select(part => Write(part)));
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static object Parse(string text, Type type) {
            if (type == typeof(KeyboardShortcut)) return new KeyboardShortcut((KeyCode)Enum.Parse(typeof(KeyCode), text, true));
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Color)) {
                float[] rgba = text.Split(',').Select(part => float.Parse(part, CultureInfo.InvariantCulture)).ToArray();
                return new Color(rgba[0], rgba[1], rgba[2], rgba[3]);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
