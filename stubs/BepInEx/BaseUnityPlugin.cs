// Stand-in for BepInEx's BaseUnityPlugin: a MonoBehaviour with a config file named after the
// plugin's GUID and a log named after the plugin.
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx {
    public abstract class BaseUnityPlugin : MonoBehaviour {
        protected ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin() {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            // The working directory stands for the game folder.
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }
    }
}
