// Stand-in for Risk of Rain 2: content packs and their providers, plain, for this mod's code to run.
using System;
using System.Collections;
using System.Collections.Generic;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.ContentManagement;

public static class ContentManager
{
    public static event Action<Action<IContentPackProvider>> collectContentPackProviders;

    internal static List<IContentPackProvider> Collect()
    {
        var providers = new List<IContentPackProvider>();
        collectContentPackProviders?.Invoke(providers.Add);
        return providers;
    }
}

/// <summary>
/// The game's interface also requires a string identifier property; this stub has none.
/// </summary>
public interface IContentPackProvider
{
    IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
    IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
    IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
}

public class LoadStaticContentAsyncArgs { }

public class GetContentPackAsyncArgs
{
    public ContentPack output = new();
}

public class FinalizeAsyncArgs { }

public class NamedAssetCollection<T> : List<T>
{
    public void Add(IEnumerable<T> newAssets) => AddRange(newAssets);
}

public class ContentPack
{
    public string identifier;
    public NamedAssetCollection<GameObject> bodyPrefabs = new(), masterPrefabs = new(), projectilePrefabs = new();
    public NamedAssetCollection<SurvivorDef> survivorDefs = new();
    public NamedAssetCollection<SkillDef> skillDefs = new();
    public NamedAssetCollection<SkillFamily> skillFamilies = new();
    public NamedAssetCollection<Type> entityStateTypes = new();
    public NamedAssetCollection<BuffDef> buffDefs = new();
    public NamedAssetCollection<EffectDef> effectDefs = new();
    public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new();

    public static void Copy(ContentPack src, ContentPack dest)
    {
        dest.identifier = src.identifier;
        dest.bodyPrefabs.Add(src.bodyPrefabs);
        dest.masterPrefabs.Add(src.masterPrefabs);
        dest.projectilePrefabs.Add(src.projectilePrefabs);
        dest.survivorDefs.Add(src.survivorDefs);
        dest.skillDefs.Add(src.skillDefs);
        dest.skillFamilies.Add(src.skillFamilies);
        dest.entityStateTypes.Add(src.entityStateTypes);
        dest.buffDefs.Add(src.buffDefs);
        dest.effectDefs.Add(src.effectDefs);
        dest.networkSoundEventDefs.Add(src.networkSoundEventDefs);
    }
}
