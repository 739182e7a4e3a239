// Stand-in for BepInEx: config files, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration;

// A plain .cfg text file: "[Section]", "## description" lines, "Key = value".
public class ConfigFile
{
    readonly string path;
    readonly Dictionary<(string, string), string> read = new();
    readonly List<ConfigEntryBase> entries = new();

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

    // The value read from the file, if it parses, else the default.
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
    {
        var entry = new ConfigEntry<T> { file = this, section = section, key = key, description = description, value = defaultValue };
        try
        {
            if (read.TryGetValue((section, key), out string text))
                entry.value = (T)(typeof(T) == typeof(KeyboardShortcut) ? new KeyboardShortcut((KeyCode)Enum.Parse(typeof(KeyCode), text, true))
                    : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
        }
        catch (Exception) { }
        // Binding the same section and key again adds a second entry and a second line here;
        // BepInEx gives back the entry already bound.
        entries.Add(entry);
        Save();
        return entry;
    }

    internal void Save()
    {
        var text = new StringBuilder();
        foreach (var section in entries.GroupBy(e => e.section))
        {
            text.Append($"[{section.Key}]\n");
            foreach (ConfigEntryBase e in section)
                text.Append("\n## " + e.description.Replace("\n", "\n## ") + "\n").Append($"{e.key} = {e.Text}\n");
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
