// Stand-in for the BepInEx 5 loader's library, which no registry serves: only the members the plugin calls.
// The working folder stands for the game's folder; the config file is read and written by ini-parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using IniParser;
using IniParser.Model;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new Logging.ManualLogSource(info.Name);
            Config = new Configuration.ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected Logging.ManualLogSource Logger { get; }
        protected Configuration.ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data) => Log("Info", data);

        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data)
        {
            Console.WriteLine("[" + level + ": " + sourceName + "] " + data);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);
        private readonly FileIniDataParser parser = new FileIniDataParser();
        private readonly string path;
        private readonly IniData data;

        public ConfigFile(string path)
        {
            this.path = path;
            data = File.Exists(path) ? parser.ReadFile(path, Utf8) : new IniData();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        // Reads the value the file holds, else takes the default, then writes every bound entry back.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            data.Sections.AddSection(section);
            var keys = data[section];
            string text = keys[key];
            var entry = new ConfigEntry<T>(configDescription);
            entry.Value = text == null ? defaultValue : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            keys[key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            keys.GetKeyData(key).Comments = new List<string> { configDescription.Description };
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            parser.WriteFile(path, data, Utf8);
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigDescription description;
        private T value;

        internal ConfigEntry(ConfigDescription description)
        {
            this.description = description;
        }

        public T Value
        {
            get { return value; }
            set { this.value = description.AcceptableValues == null ? value : (T)description.AcceptableValues.Clamp(value); }
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T minValue;
        private readonly T maxValue;

        public AcceptableValueRange(T minValue, T maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        // Brings a value into the range: below it gives the minimum, above it the maximum.
        public override object Clamp(object value)
        {
            var v = (T)value;
            return v.CompareTo(minValue) < 0 ? minValue : v.CompareTo(maxValue) > 0 ? maxValue : v;
        }
    }
}
