// Stand-in for Risk of Rain 2: content packs, their providers, the catalogs and the game's own buffs, plain, for this mod's code to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoR2.Audio;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.ContentManagement
{
    public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);

    public delegate void CollectContentPackProvidersDelegate(AddContentPackProviderDelegate addContentPackProvider);

    public static class ContentManager
    {
        public static event CollectContentPackProvidersDelegate collectContentPackProviders;

        internal static List<IContentPackProvider> Collect()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            return providers;
        }
    }

    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class LoadStaticContentAsyncArgs { }

    public class GetContentPackAsyncArgs
    {
        public ContentPack output = new ContentPack();
    }

    public class FinalizeAsyncArgs { }

    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        readonly List<T> assets = new List<T>();

        public void Add(T[] newAssets) => assets.AddRange(newAssets);

        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            dest.identifier = src.identifier;
            dest.bodyPrefabs.Add(src.bodyPrefabs.ToArray());
            dest.masterPrefabs.Add(src.masterPrefabs.ToArray());
            dest.projectilePrefabs.Add(src.projectilePrefabs.ToArray());
            dest.survivorDefs.Add(src.survivorDefs.ToArray());
            dest.skillDefs.Add(src.skillDefs.ToArray());
            dest.skillFamilies.Add(src.skillFamilies.ToArray());
            dest.entityStateTypes.Add(src.entityStateTypes.ToArray());
            dest.buffDefs.Add(src.buffDefs.ToArray());
            dest.effectDefs.Add(src.effectDefs.ToArray());
            dest.networkSoundEventDefs.Add(src.networkSoundEventDefs.ToArray());
        }
    }
}

namespace RoR2
{
    public enum BuffIndex { None = -1 }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public Color buffColor = Color.white;
        public bool canStack, isDebuff, isHidden;
        public BuffIndex buffIndex = BuffIndex.None;
    }

    public static class BuffCatalog
    {
        public static BuffDef[] buffDefs { get; private set; } = new BuffDef[0];

        internal static void Init(IEnumerable<BuffDef> defs)
        {
            buffDefs = defs.Distinct().ToArray();
            for (int i = 0; i < buffDefs.Length; i++)
                buffDefs[i].buffIndex = (BuffIndex)i;
        }

        public static BuffDef GetBuffDef(BuffIndex index) => index >= 0 && (int)index < buffDefs.Length ? buffDefs[(int)index] : null;
    }

    public static class RoR2Content
    {
        // The game's buffs that the mod uses, made here and catalogued before any mod's.
        public static class Buffs
        {
            public static readonly BuffDef HiddenInvincibility = Make("bdHiddenInvincibility", false, false);
            public static readonly BuffDef Slow50 = Make("bdSlow50", false, true);
            public static readonly BuffDef Slow60 = Make("bdSlow60", false, true);
            public static readonly BuffDef Slow80 = Make("bdSlow80", false, true);
            public static readonly BuffDef Cripple = Make("bdCripple", false, true);
            public static readonly BuffDef Weak = Make("bdWeak", false, true);
            public static readonly BuffDef Cloak = Make("bdCloak", false, false);
            public static readonly BuffDef CloakSpeed = Make("bdCloakSpeed", false, false);
            public static readonly BuffDef Nullified = Make("bdNullified", false, true);
            public static readonly BuffDef Bleeding = Make("bdBleeding", true, true);

            internal static BuffDef[] all => new[] { HiddenInvincibility, Slow50, Slow60, Slow80, Cripple, Weak, Cloak, CloakSpeed, Nullified, Bleeding };

            static BuffDef Make(string name, bool canStack, bool isDebuff)
            {
                BuffDef def = ScriptableObject.CreateInstance<BuffDef>();
                def.name = name;
                def.canStack = canStack;
                def.isDebuff = isDebuff;
                return def;
            }
        }
    }

    public class UnlockableDef : ScriptableObject { }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, displayNameToken, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public GameObject bodyPrefab, displayPrefab;
        public Color primaryColor;
        public float desiredSortPosition;
        public UnlockableDef unlockableDef;
    }

    public static class BodyCatalog
    {
        internal static GameObject[] bodyPrefabs = new GameObject[0];

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(p => p && p.name == bodyName);
    }

    public static class MasterCatalog
    {
        internal static GameObject[] masterPrefabs = new GameObject[0];

        public static GameObject FindMasterPrefab(string name) => masterPrefabs.FirstOrDefault(p => p && p.name == name);
    }

    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
    }
}

namespace RoR2.Audio
{
    public enum NetworkSoundEventIndex { Invalid = -1 }

    public static class NetworkSoundEventCatalog
    {
        static NetworkSoundEventDef[] defs = new NetworkSoundEventDef[0];

        internal static void Init(IEnumerable<NetworkSoundEventDef> all)
        {
            defs = all.ToArray();
            for (int i = 0; i < defs.Length; i++)
                defs[i].index = (NetworkSoundEventIndex)i;
        }

        internal static string GetEventNameFromNetworkIndex(NetworkSoundEventIndex index) =>
            index >= 0 && (int)index < defs.Length ? defs[(int)index].eventName : null;
    }

    public static class EntitySoundManager
    {
        public static void EmitSoundServer(NetworkSoundEventIndex index, GameObject gameObject)
        {
            string eventName = NetworkSoundEventCatalog.GetEventNameFromNetworkIndex(index);
            if (!string.IsNullOrEmpty(eventName))
                Util.PlaySound(eventName, gameObject);
        }
    }
}
