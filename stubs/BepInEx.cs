// Stand-in for the BepInEx plug-in loader: the plug-in attribute and base class, the log, the
// settings file, and the loader that creates a plug-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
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

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            // A class without the BepInPlugin attribute fails here with a NullReferenceException,
            // whereas BepInEx throws an InvalidOperationException that names the missing
            // attribute.
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }

    public static class Chainloader
    {
        /// <summary>Creates the plug-in and adds it to the scene, where the engine calls its Awake.</summary>
        public static BaseUnityPlugin Load(Type pluginType)
        {
            var plugin = (BaseUnityPlugin)Activator.CreateInstance(pluginType);
            Engine.Add(plugin);
            return plugin;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) { _name = name; }

        /// <summary>
        /// Writes straight to standard output, whereas BepInEx hands log events to its log
        /// listeners.
        /// </summary>
        public void LogInfo(object data) { System.Console.WriteLine("[Info   :" + _name + "] " + data); }
        public void LogWarning(object data) { System.Console.WriteLine("[Warning:" + _name + "] " + data); }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// The settings file: "[Section]" lines, then "Key = value" lines, each after its description.
    /// Bind reads the value a user set and writes the file back with every bound setting.
    /// </summary>
    public class ConfigFile
    {
        private readonly string _path;
        private Dictionary<string, string> _set = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            _path = path;
            Reload();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            var entry = new ConfigEntry<T>(section, key, defaultValue, description);
            // Binding the same section and key again adds a second entry here, and both are
            // written to the file; BepInEx returns the entry that is already bound.
            _entries.Add(entry);
            Apply(entry);
            Save();
            return entry;
        }

        /// <summary>Reads the file again and gives every bound setting the value that it now holds.</summary>
        public void Reload()
        {
            _set = new Dictionary<string, string>();
            string section = "";
            foreach (var raw in File.Exists(_path) ? File.ReadAllLines(_path) : new string[0])
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith("#") && eq > 0)
                {
                    _set[section + "." + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            _entries.ForEach(Apply);
        }

        private void Apply(ConfigEntryBase entry)
        {
            string text;
            entry.BoxedValue = _set.TryGetValue(entry.Section + "." + entry.Key, out text) ? entry.Parse(text) : entry.DefaultValue;
        }

        private void Save()
        {
            var sb = new StringBuilder();
            foreach (var section in _entries.GroupBy(e => e.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                sb.Append('[').Append(section.Key).AppendLine("]").AppendLine();
                foreach (var e in section)
                {
                    sb.Append("## ").AppendLine(e.Description.Description);
                    if (e.Description.AcceptableValues != null)
                    {
                        sb.Append("# Acceptable values: ").AppendLine(e.Description.AcceptableValues.ToDescriptionString());
                    }
                    sb.Append("# Default value: ").AppendLine(ConfigEntryBase.Write(e.DefaultValue));
                    sb.Append(e.Key).Append(" = ").AppendLine(ConfigEntryBase.Write(e.BoxedValue)).AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllText(_path, sb.ToString());
        }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class AcceptableValueBase
    {
        public abstract bool IsValid(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueList<T> : AcceptableValueBase
    {
        private readonly T[] _values;

        public AcceptableValueList(params T[] acceptableValues) { _values = acceptableValues; }

        public override bool IsValid(object value) { return value is T && _values.Contains((T)value); }
        public override string ToDescriptionString() { return string.Join(", ", _values); }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; }
        public string Key { get; }
        public object DefaultValue { get; }
        public ConfigDescription Description { get; }
        public abstract object BoxedValue { get; set; }

        protected ConfigEntryBase(string section, string key, object defaultValue, ConfigDescription description)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
        }

        /// <summary>The value written in the file, or the default where it is not a valid one.</summary>
        internal abstract object Parse(string text);

        /// <summary>
        /// Booleans are written here as True and False, whereas BepInEx writes them in lower case.
        /// </summary>
        internal static string Write(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        public ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
            : base(section, key, defaultValue, description)
        {
            Value = defaultValue;
        }

        public override object BoxedValue
        {
            get { return Value; }
            set { Value = (T)value; }
        }

        internal override object Parse(string text)
        {
            try
            {
                object value = TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
                // A value missing from an AcceptableValueList falls back to the default here,
                // whereas BepInEx clamps it to the first listed value.
                return value != null && (Description.AcceptableValues == null || Description.AcceptableValues.IsValid(value)) ? value : DefaultValue;
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }
    }
}
