// Stand-in for BepInEx, the mod loader that hosts the plug-in: plug-in attributes, the chainloader's list of
// installed plug-ins, a console log source and the config file. Harmony itself is the real Lib.Harmony.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        /// <summary>
        /// The version argument is dropped here. BepInEx parses it into the attribute's Version
        /// property.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public BepInDependency(string guid, DependencyFlags flags) { }
    }

    public static class Paths
    {
        public static string ConfigPath = Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>The installed plug-ins, keyed by GUID.</summary>
        public static readonly Dictionary<string, object> PluginInfos = new Dictionary<string, object>();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) => SourceName = sourceName;
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public string Section { get; internal set; }
        public string Key { get; internal set; }
        public string Description { get; internal set; }
        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Setting Value here neither raises SettingChanged nor saves the file, unlike BepInEx's
        /// setter, which does both.
        /// </summary>
        public T Value { get; set; }
        public override object BoxedValue => Value;
    }

    /// <summary>A <c>key = value</c> file in <c>[section]</c>s; a missing file is written with every bound entry.</summary>
    public class ConfigFile
    {
        readonly string path;
        readonly bool existed;
        readonly Dictionary<(string, string), string> read = new Dictionary<(string, string), string>();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            this.path = path;
            existed = File.Exists(path);
            if (!existed) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains('='))
                    read[(section, line.Substring(0, line.IndexOf('=')).Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>
        /// Binding the same section and key twice adds a second entry here. BepInEx returns the
        /// entry that is already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, Value = defaultValue };
            if (read.TryGetValue((section, key), out string text))
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            entries.Add(entry);
            if (!existed) Save();
            return entry;
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, entries.GroupBy(e => e.Section).SelectMany(g =>
                new[] { $"[{g.Key}]", "" }.Concat(g.SelectMany(e =>
                    e.Description.Split('\n').Select(l => "## " + l)
                        .Append(FormattableString.Invariant($"{e.Key} = {e.BoxedValue}")).Append("")))));
        }
    }
}

namespace HarmonyLib
{
    public static class HarmonyPatchAllExtension
    {
        /// <summary>BepInEx's Harmony patches one class; Lib.Harmony does it through its class processor.</summary>
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
