/*
 * Keeps static lists that the survivors append to during their setup; ContentPacks copies them
 * into a ContentPack when the game loads static content. Registration has to be finished before
 * LoadStaticContentAsync runs, because each list is snapshotted there with ToArray, and later
 * additions never reach the pack. The Create helpers build a definition, add it to its list and
 * return it, so the caller can keep a reference.
 */
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JJBAMod.Modules
{
    // Everything the survivors register, for the content pack.
    internal static class Content
    {
        /// <summary>
        /// These lists are never cleared or checked, so adding the same item twice puts it in the
        /// pack twice.
        /// </summary>
        internal static readonly List<GameObject> bodyPrefabs = new(), masterPrefabs = new(), projectilePrefabs = new();
        internal static readonly List<SurvivorDef> survivorDefs = new();
        internal static readonly List<SkillDef> skillDefs = new();
        internal static readonly List<SkillFamily> skillFamilies = new();
        internal static readonly List<Type> entityStates = new();
        internal static readonly List<BuffDef> buffDefs = new();
        internal static readonly List<EffectDef> effectDefs = new();
        internal static readonly List<NetworkSoundEventDef> networkSoundEventDefs = new();

        internal static void AddBodyPrefab(GameObject prefab) => bodyPrefabs.Add(prefab);
        internal static void AddMasterPrefab(GameObject prefab) => masterPrefabs.Add(prefab);
        internal static void AddProjectilePrefab(GameObject prefab) => projectilePrefabs.Add(prefab);
        internal static void AddSurvivorDef(SurvivorDef survivorDef) => survivorDefs.Add(survivorDef);
        internal static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);
        internal static void AddSkillFamily(SkillFamily family) => skillFamilies.Add(family);
        internal static void AddEntityState(Type state) => entityStates.Add(state);

        internal static EffectDef CreateAndAddEffectDef(GameObject effectPrefab)
        {
            // The components the effect system needs are added only when missing, before the
            // prefab is wrapped in an EffectDef.
            if (!effectPrefab.GetComponent<EffectComponent>()) effectPrefab.AddComponent<EffectComponent>();
            if (!effectPrefab.GetComponent<VFXAttributes>()) effectPrefab.AddComponent<VFXAttributes>();
            EffectDef effectDef = new EffectDef(effectPrefab);
            effectDefs.Add(effectDef);
            return effectDef;
        }

        internal static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef soundDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            soundDef.eventName = eventName;
            networkSoundEventDefs.Add(soundDef);
            return soundDef;
        }

        /// <summary>
        /// The name and canStack are what the example's buff listing prints, with a count shown
        /// only for stacking buffs.
        /// </summary>
        internal static BuffDef CreateAndAddBuff(string name, Sprite icon, Color color, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = name;
            buffDef.iconSprite = icon;
            buffDef.buffColor = color;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDefs.Add(buffDef);
            return buffDef;
        }
    }

    // Hands the collected content to the game.
    internal class ContentPacks : IContentPackProvider
    {
        private readonly ContentPack contentPack = new ContentPack();

        /// <summary>
        /// The pack is identified by the core plugin's MODUID.
        /// </summary>
        public string identifier => JJBAPlugin.MODUID;

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            contentPack.identifier = identifier;
            // Each list's contents at this moment are copied into the pack's matching collection.
            contentPack.bodyPrefabs.Add(Content.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(Content.masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(Content.projectilePrefabs.ToArray());
            contentPack.survivorDefs.Add(Content.survivorDefs.ToArray());
            contentPack.skillDefs.Add(Content.skillDefs.ToArray());
            contentPack.skillFamilies.Add(Content.skillFamilies.ToArray());
            contentPack.entityStateTypes.Add(Content.entityStates.ToArray());
            contentPack.buffDefs.Add(Content.buffDefs.ToArray());
            contentPack.effectDefs.Add(Content.effectDefs.ToArray());
            contentPack.networkSoundEventDefs.Add(Content.networkSoundEventDefs.ToArray());
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // The pack assembled during static loading is copied into the output the game asked
            // for.
            ContentPack.Copy(contentPack, args.output);
            yield break;
        }

        /// <summary>
        /// There is nothing to finish after loading, so this yields nothing.
        /// </summary>
        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            yield break;
        }
    }
}
