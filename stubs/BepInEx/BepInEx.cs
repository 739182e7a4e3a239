// Stand-in for BepInEx: plugins and their metadata, plain, for this mod's code to run.
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string GUID, string Name, string Version) : Attribute
{
    public string GUID { get; } = GUID;
    public string Name { get; } = Name;
    public Version Version { get; } = new Version(Version);
}

[AttributeUsage(AttributeTargets.Class)]
public class BepInDependency : Attribute
{
    public enum DependencyFlags { HardDependency = 1 }

    public string DependencyGUID { get; }

    /// <summary>
    /// Flags is dropped here, while BepInEx keeps it and will not load a plugin whose hard
    /// dependency is missing.
    /// </summary>
    public BepInDependency(string DependencyGUID, DependencyFlags Flags) => this.DependencyGUID = DependencyGUID;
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
        if (Info == null)
            return;
        Config = new ConfigFile(Path.Combine(Bootstrap.Chainloader.configDirectory, Info.Metadata.GUID + ".cfg"));
        Logger = Logging.Logger.CreateLogSource(Info.Metadata.Name);
    }
}
