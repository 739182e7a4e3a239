// Stand-in for Risk of Rain 2: the sound bank loader, plain, for this mod's code to run.
using UnityEngine;

namespace RoR2.WwiseUtils;

public class SoundbankLoader : MonoBehaviour
{
    public string[] soundbankStrings = new string[0];

    void Start()
    {
        foreach (string bank in soundbankStrings)
            AkSoundEngine.LoadBank(bank, out uint _);
    }
}
