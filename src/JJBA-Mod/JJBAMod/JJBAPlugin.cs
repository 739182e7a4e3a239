using BepInEx;
using JJBAMod.Modules;
using RoR2.ContentManagement;
using System;

namespace JJBAMod
{
    // The JJBA core: collects the survivors' content and hands it to the game.
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    public class JJBAPlugin : BaseUnityPlugin
    {
        public const string MODUID = "com.teltelix.JJBACore";
        public const string MODNAME = "JJBACore";
        public const string MODVERSION = "1.0.0";

        private void Awake()
        {
            ContentManager.collectContentPackProviders += add => add(new ContentPacks());
            SharedEffects.Init();
            Language.Add("KEYWORD_JJBA_STAND", "<style=cKeywordName>Stand</style><style=cSub>Costs the stand's gauge. The gauge refills over time.</style>");
        }

        // Runs one survivor's setup; a failure is logged and the others still load.
        public static void Safely(Action setup)
        {
            try
            {
                setup();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }
}
