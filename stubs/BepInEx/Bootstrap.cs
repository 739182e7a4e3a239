// Stand-in for BepInEx: the chainloader, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Bootstrap;

public static class Chainloader
{
    internal static PluginInfo current;
    internal static string configDirectory;
    static readonly HashSet<string> loaded = new();
    static readonly ManualLogSource log = Logger.CreateLogSource("BepInEx");

    public static void LoadPlugins(string dllPath, string configDirectory)
    {
        string name = AssemblyName.GetAssemblyName(dllPath).FullName;
        Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name) ?? Assembly.LoadFrom(dllPath);
        List<Type> pending = assembly.GetTypes()
            .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null).ToList();
        Chainloader.configDirectory = configDirectory;
        while (pending.Count > 0)
        {
            var waiting = pending.Select(t => t.GetCustomAttribute<BepInPlugin>().GUID).ToList();
            // The first that waits on no other pending one.
            Type type = pending.FirstOrDefault(t => t.GetCustomAttributes<BepInDependency>().All(d => !waiting.Contains(d.DependencyGUID)))
                ?? pending[0];
            pending.Remove(type);
            BepInPlugin meta = type.GetCustomAttribute<BepInPlugin>();
            // Soft dependencies count as required here; BepInEx skips a plugin only for a missing
            // hard one.
            BepInDependency missing = type.GetCustomAttributes<BepInDependency>().FirstOrDefault(d => !loaded.Contains(d.DependencyGUID));
            if (missing != null)
            {
                log.LogError($"Could not load [{meta.Name} {meta.Version}] because it has a missing dependency: {missing.DependencyGUID}");
                continue;
            }
            current = new PluginInfo { Location = dllPath, Metadata = meta };
            // A host object per plugin, unlike BepInEx's single manager object for all plugins.
            var host = new GameObject(meta.GUID);
            UnityEngine.Object.DontDestroyOnLoad(host);
            host.AddComponent(type);
            current = null;
            loaded.Add(meta.GUID);
        }
    }
}
