// Stand-in for Risk of Rain 2: buffs, survivors, the catalogs and the game's own buffs, plain, for this mod's code to run.
using System.Collections.Generic;
using System.Linq;
using RoR2.Audio;
using UnityEngine;

namespace RoR2;

public enum BuffIndex { None = -1 }

public class BuffDef : ScriptableObject
{
    public Sprite iconSprite;
    public Color buffColor;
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
    // The game's buffs the mod uses, catalogued before any mod's.
    public static class Buffs
    {
        public static readonly BuffDef
            HiddenInvincibility = Make("bdHiddenInvincibility"),
            Slow50 = Make("bdSlow50"),
            Slow60 = Make("bdSlow60"),
            Slow80 = Make("bdSlow80"),
            Cripple = Make("bdCripple"),
            Weak = Make("bdWeak"),
            Cloak = Make("bdCloak"),
            CloakSpeed = Make("bdCloakSpeed"),
            Nullified = Make("bdNullified"),
            Bleeding = Make("bdBleeding", true);

        internal static BuffDef[] all => new[] { HiddenInvincibility, Slow50, Slow60, Slow80, Cripple, Weak, Cloak, CloakSpeed, Nullified, Bleeding };

        /// <summary>
        /// Buffs made here carry only a name and stacking; the game's own buff assets also have
        /// icons and colours.
        /// </summary>
        static BuffDef Make(string name, bool canStack = false)
        {
            BuffDef def = ScriptableObject.CreateInstance<BuffDef>();
            def.name = name;
            def.canStack = canStack;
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
