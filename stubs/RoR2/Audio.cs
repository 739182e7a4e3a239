// Stand-in for Risk of Rain 2: network sound events, plain, for this mod's code to run.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2.Audio;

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
    /// <summary>
    /// This stub plays the sound locally at once; the game sends it from the server to every
    /// client.
    /// </summary>
    public static void EmitSoundServer(NetworkSoundEventIndex index, GameObject gameObject) =>
        Util.PlaySound(NetworkSoundEventCatalog.GetEventNameFromNetworkIndex(index), gameObject);
}
