// Stand-in for the BepInEx mod loader: the plug-in base class and attributes, the config folder and
// config files read from and written to disk in BepInEx's layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are dropped in this stub. BepInEx's BepInPlugin keeps them as its GUID,
        /// Name and Version properties.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
        }
    }

    public static class Paths
    {
        /// <summary>The folder of the config files; the host sets it.</summary>
        public static string ConfigPath { get; set; }
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }

        public bool Equals(ConfigDefinition other) => other != null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => (Section, Key).GetHashCode();
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public abstract class ConfigEntryBase
    {
        internal ConfigDefinition definition;
        internal ConfigDescription description;
        internal abstract string DefaultText { get; }
        internal abstract string ValueText { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        internal T defaultValue;

        public T Value { get; set; }

        internal override string DefaultText => Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
        internal override string ValueText => Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, string> fileValues = new Dictionary<ConfigDefinition, string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        /// <summary>Reads the [Section] and "Key = value" lines of the file, when it exists.</summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
            {
                return;
            }
            string section = "";
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int split = line.IndexOf('=');
                    fileValues[new ConfigDefinition(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// The entry already bound for the definition, else a new one holding the file's value (else
        /// the default); a new entry is written to the file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription)
        {
            // An entry bound earlier under the same definition but with another type is passed
            // over here, and a second entry is added. BepInEx instead returns the existing entry
            // by casting it, which throws.
            ConfigEntry<T> entry = entries.OfType<ConfigEntry<T>>().FirstOrDefault(bound => bound.definition.Equals(configDefinition));
            if (entry != null)
            {
                return entry;
            }
            entry = new ConfigEntry<T> { definition = configDefinition, description = configDescription, defaultValue = defaultValue, Value = defaultValue };
            if (fileValues.TryGetValue(configDefinition, out string text))
            {
                // Text that does not convert to T makes Bind throw in this stub. BepInEx logs a
                // warning and keeps the default value instead.
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            using (StreamWriter writer = new StreamWriter(ConfigFilePath))
            {
                foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(entry => entry.definition.Section))
                {
                    writer.WriteLine("[" + section.Key + "]");
                    writer.WriteLine();
                    foreach (ConfigEntryBase entry in section)
                    {
                        if (!string.IsNullOrEmpty(entry.description.Description))
                        {
                            writer.WriteLine("## " + entry.description.Description);
                        }
                        writer.WriteLine("# Default value: " + entry.DefaultText);
                        writer.WriteLine(entry.definition.Key + " = " + entry.ValueText);
                        writer.WriteLine();
                    }
                }
            }
        }
    }
}
