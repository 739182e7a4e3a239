// Stand-in for R2API: prefab clones, modded damage types, stat hooks, language tokens, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;

namespace R2API;

public static class PrefabAPI
{
    /// <summary>
    /// registerNetwork is ignored here; R2API registers the clone as a networked prefab when it is
    /// true.
    /// </summary>
    public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork) =>
        UnityEngine.Object.InstantiatePrefab(g, nameToSet);
}

public static class DamageAPI
{
    public enum ModdedDamageType { }

    static int reserved;
    static readonly ConditionalWeakTable<DamageInfo, HashSet<ModdedDamageType>> carried = new();

    public static ModdedDamageType ReserveDamageType() => (ModdedDamageType)reserved++;

    public static bool HasModdedDamageType(this DamageInfo damageInfo, ModdedDamageType type) =>
        damageInfo != null && carried.TryGetValue(damageInfo, out var types) && types.Contains(type);

    public class ModdedDamageTypeHolderComponent : MonoBehaviour
    {
        // Replaced on Add: prefab copies share no additions.
        ModdedDamageType[] types = new ModdedDamageType[0];

        public void Add(ModdedDamageType type) => types = new List<ModdedDamageType>(types) { type }.ToArray();

        internal void CopyTo(DamageInfo damageInfo) => carried.GetOrCreateValue(damageInfo).UnionWith(types);
    }
}

public static class RecalculateStatsAPI
{
    public static event Action<CharacterBody, StatHookEventArgs> GetStatCoefficients;

    public class StatHookEventArgs
    {
        public float damageMultAdd, moveSpeedMultAdd, attackSpeedMultAdd, cooldownMultAdd;
    }

    internal static StatHookEventArgs Collect(CharacterBody body)
    {
        var args = new StatHookEventArgs();
        GetStatCoefficients?.Invoke(body, args);
        return args;
    }
}

public static class LanguageAPI
{
    public static void Add(string key, string value) => Language.overlay[key] = value;
}
