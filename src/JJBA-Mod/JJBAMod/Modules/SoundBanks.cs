/*
 * Loads a Wwise sound bank by directory and file name and logs a warning if loading fails.
 */
using System.IO;

namespace JJBAMod.Modules
{
    internal static class SoundBanks
    {
        internal static void Add(string directory, string file)
        {
            if (AkSoundEngine.LoadBank(Path.Combine(directory, file), out uint _) != AKRESULT.AK_Success)
                Log.Warning("could not load sound bank " + file + " from " + directory);
        }
    }
}
