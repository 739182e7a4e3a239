/*
 * Registers a language token's display text through R2API's LanguageAPI.
 */
namespace JJBAMod.Modules
{
    internal static class Language
    {
        internal static void Add(string token, string text) => R2API.LanguageAPI.Add(token, text);
    }
}
