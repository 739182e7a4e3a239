// Stand-in for BepInEx: plugins, the chainloader, config files and logging, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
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
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public Version Version { get; } = new Version(Version);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency(string DependencyGUID, BepInDependency.DependencyFlags Flags = BepInDependency.DependencyFlags.HardDependency) : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        public string DependencyGUID { get; } = DependencyGUID;
        public DependencyFlags Flags { get; } = Flags;
    }

    public class PluginInfo
    {
        public string Location;
        public BepInPlugin Metadata;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }

        // From the chainloader's current plugin: set before Awake.
        protected BaseUnityPlugin()
        {
            Info = Bootstrap.Chainloader.current;
            if (Info == null) return;
            Config = new ConfigFile(Path.Combine(Bootstrap.Chainloader.configDirectory, Info.Metadata.GUID + ".cfg"));
            Logger = Logging.Logger.CreateLogSource(Info.Metadata.Name);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        internal static PluginInfo current;
        internal static string configDirectory;
        static readonly HashSet<string> loaded = new HashSet<string>();
        static readonly ManualLogSource log = Logger.CreateLogSource("BepInEx");

        public static List<BaseUnityPlugin> LoadPlugins(string dllPath, string configDirectory)
        {
            string name = AssemblyName.GetAssemblyName(dllPath).FullName;
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name) ?? Assembly.LoadFrom(dllPath);
            List<Type> pending = assembly.GetTypes().Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null).ToList();
            var plugins = new List<BaseUnityPlugin>();
            Chainloader.configDirectory = configDirectory;
            while (pending.Count > 0)
            {
                // The first that waits on no other pending one.
                var waiting = pending.Select(t => t.GetCustomAttribute<BepInPlugin>().GUID).ToList();
                Type type = pending.FirstOrDefault(t => t.GetCustomAttributes<BepInDependency>().All(d => !waiting.Contains(d.DependencyGUID))) ?? pending[0];
                pending.Remove(type);
                BepInPlugin meta = type.GetCustomAttribute<BepInPlugin>();
                BepInDependency missing = type.GetCustomAttributes<BepInDependency>().FirstOrDefault(d => !loaded.Contains(d.DependencyGUID));
                if (missing != null)
                {
                    log.LogError($"Could not load [{meta.Name} {meta.Version}] because it has a missing dependency: {missing.DependencyGUID}");
                    continue;
                }
                current = new PluginInfo { Location = dllPath, Metadata = meta };
                var host = new GameObject(meta.GUID);
                UnityEngine.Object.DontDestroyOnLoad(host);
                plugins.Add((BaseUnityPlugin)host.AddComponent(type));
                current = null;
                loaded.Add(meta.GUID);
            }
            return plugins;
        }
    }
}

namespace BepInEx.Configuration
{
    // A plain .cfg text file: "[Section]", "## description" lines, "Key = value".
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string, string), string> read = new Dictionary<(string, string), string>();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            this.path = Path.GetFullPath(path);
            string section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : new string[0])
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && eq > 0)
                    read[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            if (entries.Find(e => e.section == section && e.key == key) is ConfigEntry<T> found) return found;
            var entry = new ConfigEntry<T> { file = this, section = section, key = key, description = description, value = defaultValue };
            try
            {
                if (read.TryGetValue((section, key), out string text))
                    entry.value = (T)(typeof(T) == typeof(KeyboardShortcut) ? new KeyboardShortcut((KeyCode)Enum.Parse(typeof(KeyCode), text, true))
                        : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            var text = new StringBuilder();
            foreach (var section in entries.GroupBy(e => e.section))
            {
                text.Append($"[{section.Key}]\n");
                foreach (ConfigEntryBase e in section)
                    text.Append(e.description == null ? "\n" : "\n## " + e.description.Replace("\n", "\n## ") + "\n").Append($"{e.key} = {e.Text}\n");
                text.Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }

    public abstract class ConfigEntryBase
    {
        internal string section, key, description;
        internal abstract string Text { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigFile file;
        internal T value;

        public T Value
        {
            get => value;
            set
            {
                this.value = value;
                file.Save();
            }
        }

        internal override string Text => value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public struct KeyboardShortcut(KeyCode mainKey)
    {
        public KeyCode MainKey { get; } = mainKey;

        public bool IsDown() => Input.GetKeyDown(MainKey);

        public override string ToString() => MainKey.ToString();
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel
    {
        Error,
        Warning,
        Message
    }

    public static class Logger
    {
        public static event Action<LogLevel, string, object> onLog;

        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource { name = sourceName };

        internal static void Write(LogLevel level, string source, object data) => onLog?.Invoke(level, source, data);
    }

    public class ManualLogSource
    {
        internal string name;

        public void LogError(object data) => Logger.Write(LogLevel.Error, name, data);
        public void LogWarning(object data) => Logger.Write(LogLevel.Warning, name, data);
        public void LogMessage(object data) => Logger.Write(LogLevel.Message, name, data);
    }
}
