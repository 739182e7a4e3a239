/*
 * Routes the mod's messages, warnings and errors through one BepInEx log source named JJBACore.
 */
using BepInEx.Logging;

namespace JJBAMod
{
    internal static class Log
    {
        private static readonly ManualLogSource source = BepInEx.Logging.Logger.CreateLogSource("JJBACore");

        internal static void Message(object data) => source.LogMessage(data);
        internal static void Warning(object data) => source.LogWarning(data);
        internal static void Error(object data) => source.LogError(data);
    }
}
