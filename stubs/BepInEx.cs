// Stand-in for the BepInEx mod loader: a small working replacement with the members the plugin calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }
    }

    public class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }

        public BepInDependency(string guid) => DependencyGUID = guid;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) => _name = name;

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{_name}] {data}");

        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public string Description { get; }

        /// <summary>
        /// Acceptable values and tags are dropped in this stub, while BepInEx's ConfigDescription
        /// keeps them as AcceptableValues and Tags.
        /// </summary>
        public ConfigDescription(string description, object acceptableValues = null, params object[] tags) =>
            Description = description;
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    // Reads "Key = value" lines under "[Section]" and writes every bound setting back with its description.
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string, string), string> _written = new();
        private readonly List<(string section, string text)> _bound = new();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line[1..^1];
                else if (eq > 0 && !line.StartsWith("#")) _written[(section, line[..eq].Trim())] = line[(eq + 1)..].Trim();
            }
        }

        /// <summary>
        /// Binding the same section and key again returns the existing entry in BepInEx, but this
        /// stub makes a new entry and writes the key a second time.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (_written.TryGetValue((section, key), out var text))
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            _bound.Add((section, $"# {configDescription.Description}\n{key} = {Convert.ToString(entry.Value, CultureInfo.InvariantCulture)}\n"));
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllLines(_path, _bound.GroupBy(b => b.section)
                .Select(g => $"[{g.Key}]\n\n" + string.Join("\n", g.Select(b => b.text))));
            return entry;
        }
    }
}
