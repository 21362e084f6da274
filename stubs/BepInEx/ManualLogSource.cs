// Stand-in for BepInEx's log source: prints each line to the console with its level and source.
using System;

namespace BepInEx.Logging {
    public class ManualLogSource {
        private readonly string source;

        public ManualLogSource(string source) {
            this.source = source;
        }

        public void LogInfo(object data) => Console.WriteLine($"[Info: {source}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning: {source}] {data}");
    }
}
