// Stand-in for Wwise: the sound engine's banks and events, plain, for this mod's code to run.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum AKRESULT { AK_Success = 1, AK_Fail }

public class AkGameObj : MonoBehaviour { }

public static class AkSoundEngine
{
    static readonly HashSet<string> banks = new();
    static uint played;

    public static IReadOnlyCollection<string> loadedBanks => banks;

    // A ".bnk" file must exist; a bare name is one of the game's banks.
    public static AKRESULT LoadBank(string name, out uint bankID)
    {
        bankID = 0;
        if (Path.GetExtension(name) == ".bnk" && !File.Exists(name))
            return AKRESULT.AK_Fail;
        banks.Add(Path.GetFileName(name));
        bankID = (uint)banks.Count;
        return AKRESULT.AK_Success;
    }

    public static uint PostEvent(string eventName, GameObject gameObject) => string.IsNullOrEmpty(eventName) ? 0u : ++played;
}
