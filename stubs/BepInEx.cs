// Stand-in for BepInEx, the plug-in loader: the plug-in attributes, BaseUnityPlugin with its logger and settings
// file, Paths and the Chainloader that loads a plug-in DLL the way BepInEx does.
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
    /// <summary>
    /// Imitates BepInEx plug-in loading: the Chainloader adds each plug-in component, and the
    /// component's constructor builds its logger and its settings file under Paths.ConfigPath.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        /// <summary>
        /// Both arguments are ignored here, while BepInEx keeps them and its Chainloader orders and
        /// filters plug-ins by them.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInIncompatibility : Attribute
    {
        public BepInIncompatibility(string IncompatibilityGUID)
        {
        }
    }

    public static class Paths
    {
        // Set by the host.
        public static string ConfigPath { get; set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        // Each plug-in type in the DLL goes on a new GameObject, so that its Awake runs.
        public static List<BaseUnityPlugin> LoadPlugin(string path)
        {
            // Unlike the BepInEx Chainloader, this does no dependency ordering or incompatibility
            // checks, and it gives each plug-in its own GameObject where BepInEx adds all plug-ins
            // to its manager object.
            return Assembly.LoadFrom(path).GetTypes()
                .Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null)
                .Select(t => (BaseUnityPlugin)new GameObject(t.FullName).AddComponent(t))
                .ToList();
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogMessage(object data)
        {
            Console.WriteLine($"[Message:{SourceName}] {data}");
        }

        public void LogWarning(object data)
        {
            Console.WriteLine($"[Warning:{SourceName}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    // A settings file: "[section]", a "## description" line, then "key = value".
    public class ConfigFile
    {
        private readonly string m_path;
        private readonly Dictionary<(string section, string key), string> m_fileValues = new Dictionary<(string, string), string>();
        private readonly List<(string section, string key, string description, Func<string> value)> m_entries = new List<(string, string, string, Func<string>)>();

        public ConfigFile(string path)
        {
            m_path = path;
            if (!File.Exists(path))
            {
                return;
            }
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (equals > 0 && !line.StartsWith("#"))
                {
                    m_fileValues[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public bool SaveOnConfigSet { get; set; }

        // The value already in the file, or the default when it is absent or unreadable; then the file is written.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Each call makes a new entry, even for a key already bound, whereas BepInEx returns
            // the existing entry.
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            if (m_fileValues.TryGetValue((section, key), out string text))
            {
                try
                {
                    entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                }
            }
            m_entries.Add((section, key, configDescription.Description, () => entry.Value is bool flag ? (flag ? "true" : "false") : Convert.ToString(entry.Value, CultureInfo.InvariantCulture)));
            // This saves on every Bind whatever SaveOnConfigSet says, while BepInEx saves here
            // only when it is true.
            Save();
            return entry;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            using StreamWriter writer = new StreamWriter(m_path);
            foreach (var section in m_entries.GroupBy(e => e.section))
            {
                writer.WriteLine($"[{section.Key}]");
                writer.WriteLine();
                foreach (var entry in section)
                {
                    writer.WriteLine($"## {entry.description}");
                    writer.WriteLine($"{entry.key} = {entry.value()}");
                    writer.WriteLine();
                }
            }
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, object acceptableValues, params object[] tags)
        {
            Description = description;
        }

        public string Description { get; }
    }
}
