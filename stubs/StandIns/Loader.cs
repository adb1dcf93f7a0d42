// Stand-in for the BepInEx IL2CPP loader, which can't be had here: only the members the three
// plug-ins call. The settings file is read and written by ini-parser.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using IniParser;
using IniParser.Model;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// This stub ignores GUID and Version and keeps only Name; the BepInEx attribute also
        /// stores the GUID and parses the version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency }
        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }

    public static class Paths
    {
        /// <summary>BepInEx/config under the game folder, which is the working directory.</summary>
        public static string ConfigPath => Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin()
        {
            Log = new BepInEx.Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }
        public BepInEx.Logging.ManualLogSource Log { get; }
        public abstract void Load();
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { Message }

    public class ManualLogSource
    {
        private readonly string sourceName;
        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }
        public void Log(LogLevel level, object data)
        {
            // This stub writes straight to the console, while a BepInEx log source passes each
            // entry to its registered listeners.
            Console.WriteLine("[" + level + ":" + sourceName + "] " + data);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public ConfigEntry(T value)
        {
            Value = value;
        }
        /// <summary>
        /// Value has no setter in this stub, unlike BepInEx, whose config entry value can be set.
        /// </summary>
        public T Value { get; }
    }

    /// <summary>
    /// An ini file with '#' comments. Bind reads a stored key, or writes the default under its
    /// section with the description as a comment.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly FileIniDataParser parser = new FileIniDataParser();
        private readonly IniData data;

        public ConfigFile(string path, bool saveOnInit)
        {
            this.path = path;
            parser.Parser.Configuration.CommentString = "#";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            data = File.Exists(path) ? parser.ReadFile(path) : new IniData();
            data.Configuration.CommentString = "#";
            if (saveOnInit)
            {
                Save();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string stored = data[section][key];
            if (stored != null)
            {
                return new ConfigEntry<T>((T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture));
            }
            data[section].AddKey(key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture));
            data[section].GetKeyData(key).Comments.Add(" " + description);
            Save();
            return new ConfigEntry<T>(defaultValue);
        }

        private void Save()
        {
            parser.WriteFile(path, data);
        }
    }
}
