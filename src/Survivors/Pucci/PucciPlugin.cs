/*
 * BepInEx entry point for the Pucci survivor. On Awake it registers the plugin's own folder as an
 * asset bundle folder and loads the JJBAPucci.bnk sound bank from it. It then binds two
 * Development config entries into static fields on PucciEvolution. Survivor setup runs last, after
 * the assets, sounds and config are in place.
 */
using BepInEx;
using JJBAMod.Modules.Characters;
using JJBAMod.Survivors.Pucci;
using JJBAMod.Survivors.Pucci.Components;
using R2API.Utils;
using System.IO;

namespace JJBAMod.Survivors.Pucci
{
    /// <summary>
    /// The hard dependency keeps BepInEx from loading this plugin unless the core plugin is
    /// present. The NetworkCompatibility attribute requires every player to run this mod at the
    /// same version.
    /// </summary>
    [BepInDependency("com.teltelix.JJBACore", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]

    public class PucciPlugin : BaseUnityPlugin
    {
        public const string MODUID = "com.teltelix.JJBAPucci";
        public const string MODNAME = "JJBAPucci";
        public const string MODVERSION = "1.2.1";

        private void Awake()
        {
            // Info.Location is the path of this plugin's assembly. Its directory is where the
            // bundles and the .bnk file are looked up.
            string directoryName = Path.GetDirectoryName(base.Info.Location);
            JJBAMod.Modules.Asset.AddBundleFolder(directoryName);
            JJBAMod.Modules.SoundBanks.Add(directoryName, "JJBAPucci.bnk");

            // A development switch between the three stands. Enable it in the config, then press the key on the host.
            PucciEvolution.devSwitchEnabled = base.Config.Bind<bool>(
                "Development", "Enable Stand Switching", false,
                "Lets the host switch Pucci's stand between White Snake, C-Moon and Made in Heaven with the key below, for testing. Also gives Universe Reset back.");
            PucciEvolution.devSwitchKey = base.Config.Bind(
                "Development", "Stand Switch Key", new BepInEx.Configuration.KeyboardShortcut(UnityEngine.KeyCode.F8),
                "Each press moves Pucci's stand to the next one (White Snake, C-Moon, Made in Heaven, then back).");

            // Runs only after the bundle folder and sound bank are registered and both config
            // entries are bound.
            JJBAPlugin.Safely(() => new PucciSurvivor().Initialize());
        }
    }
}
