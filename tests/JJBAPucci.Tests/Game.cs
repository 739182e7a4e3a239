// Test helper: plays the game through the example, the host's part, as its commands do.
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;
using RoR2;
using UnityEngine;
using Xunit;
using Program = JJBAPucci.Example.Program;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JJBAPucci.Tests
{
    public static class Game
    {
        /// <summary>
        /// Every BepInEx log line, as "level: data", is collected here from the first Start on and
        /// never cleared, so tests search it with Contains rather than reading particular entries.
        /// </summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>
        /// One config folder per test process, which all tests share.
        /// </summary>
        public static readonly string ConfigDirectory = Path.Combine(Path.GetTempPath(), "jjbapucci-tests-" + Environment.ProcessId);
        private static bool loaded;

        public static CharacterBody Pucci => GameHost.player.GetBody();
        public static StandUser Stand => Pucci.GetComponent<StandUser>();

        public static CharacterBody Start(int stand = 0)
        {
            // Program.Load runs only on the first Start in the process; later starts reuse what it
            // loaded and only reset the time scale and start a fresh run.
            if (!loaded)
            {
                loaded = true;
                BepInEx.Logging.Logger.onLog += (level, source, data) => Log.Add(level + ": " + data);
                Program.Load(ConfigDirectory);
            }
            // A test can leave time sped up, so every start puts it back to normal speed first.
            Time.timeScale = 1f;
            Program.Start();
            // Each switch moves the stand up one stage, so stand 1 and stand 2 start with one and
            // two switches.
            for (int i = 0; i < stand; i++)
                SwitchStand();
            return Pucci;
        }

        // The development switch, turned on in the config and pressed by the host.
        public static void SwitchStand()
        {
            // The switch is enabled only around this one keypress, so the config is off again
            // afterwards; the engine step lets the press take effect before the caller continues.
            PucciEvolution.devSwitchEnabled.Value = true;
            Program.Play("key F8");
            PucciEvolution.devSwitchEnabled.Value = false;
            EngineHost.Step();
        }

        /// <summary>
        /// Invariant formatting keeps the decimal point whatever the culture, so 2.5 is sent as
        /// "2.5" and never "2,5".
        /// </summary>
        public static CharacterBody Monster(float x, float z, bool boss = false) =>
            Program.Play(FormattableString.Invariant($"{(boss ? "boss" : "enemy")} {x} {z}"));

        public static void Aim(float x, float z) => Program.Play(FormattableString.Invariant($"aim {x} {z}"));

        public static void Press(string skill, float wait = 0f)
        {
            Program.Play("press " + skill);
            EngineHost.Run(wait);
        }

        /// <summary>
        /// Damage taken so far: full combined health minus current health, so a 300-health monster
        /// left at 270 gives 30.
        /// </summary>
        public static float Lost(CharacterBody body) => body.healthComponent.fullCombinedHealth - body.healthComponent.health;
    }
}
