// Stand-in for BepInEx 5, which no registry serves: the members the plugin calls. The working folder is the game's.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using IniParser;
using IniParser.Model;

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute
    {
        public readonly string GUID = guid, Name = name, Version = version;
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected readonly Logging.ManualLogSource Logger;
        protected readonly Configuration.ConfigFile Config;

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new Logging.ManualLogSource(info.Name);
            Config = new Configuration.ConfigFile("BepInEx/config/" + info.GUID + ".cfg");
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine("[Info: " + sourceName + "] " + data);

        public void LogError(object data) => Console.WriteLine("[Error: " + sourceName + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile(string path)
    {
        private static readonly FileIniDataParser Parser = new();
        private readonly IniData data = File.Exists(path) ? Parser.ReadFile(path, Encoding.UTF8) : new IniData();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        // Takes the file's value, else the default, into range; then writes every entry back.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            data.Sections.AddSection(section);
            var keys = data[section];
            object value = keys[key] == null ? defaultValue : Convert.ChangeType(keys[key], typeof(T), CultureInfo.InvariantCulture);
            var entry = new ConfigEntry<T> { Value = (T)(configDescription.AcceptableValues?.Clamp(value) ?? value) };
            // Bools are written here as "True" or "False"; BepInEx writes them in lower case.
            keys[key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            keys.GetKeyData(key).Comments = [configDescription.Description];
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Parser.WriteFile(path, data, Encoding.UTF8);
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here neither clamps to the acceptable range nor writes the file, unlike
        /// BepInEx, whose setter clamps, raises SettingChanged and by default saves the config.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
    {
        public readonly string Description = description;
        public readonly AcceptableValueBase AcceptableValues = acceptableValues;
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase where T : IComparable
    {
        public override object Clamp(object value)
        {
            var v = (T)value;
            return v.CompareTo(minValue) < 0 ? minValue : v.CompareTo(maxValue) > 0 ? maxValue : v;
        }
    }
}
