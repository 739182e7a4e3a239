// Test helper: boots the plugins as the example does (BepInEx's chainloader, then the game's content), starts
// runs as Pucci and plays inputs, as a player would.
using BepInEx.Bootstrap;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JJBAPucci.Tests
{
    public static class Game
    {
        public static readonly List<string> Log = new List<string>();
        public static readonly string ConfigDirectory = Path.Combine(Path.GetTempPath(), "jjbapucci-tests-" + Environment.ProcessId);
        private static bool loaded;

        public static CharacterBody Pucci => GameHost.player.GetBody();
        public static StandUser Stand => Pucci.GetComponent<StandUser>();

        public static CharacterBody Start(int stand = 0)
        {
            if (!loaded)
            {
                loaded = true;
                BepInEx.Logging.Logger.onLog += (level, source, data) => Log.Add(level + ": " + data);
                Chainloader.LoadPlugins(Path.Combine(AppContext.BaseDirectory, "JJBAPucci.dll"), ConfigDirectory);
                GameHost.LoadContent();
            }
            Time.timeScale = 1f;
            GameHost.StartRun("TeltelixPucciBody");
            EngineHost.Run(1f);
            for (int i = 0; i < stand; i++)
                SwitchStand();
            return Pucci;
        }

        // The development switch, as the host's player presses it.
        public static void SwitchStand()
        {
            PucciEvolution.devSwitchEnabled.Value = true;
            Input.Press(KeyCode.F8);
            EngineHost.Step();
            PucciEvolution.devSwitchEnabled.Value = false;
            EngineHost.Step();
        }

        public static CharacterBody Monster(float x, float z, bool boss = false) => GameHost.SpawnMonster(new Vector3(x, 0f, z), boss);

        public static void Aim(float x, float z)
        {
            CharacterBody pucci = Pucci;
            pucci.inputBank.aimDirection = (new Vector3(x, pucci.corePosition.y, z) - pucci.corePosition).normalized;
            pucci.GetComponent<CharacterDirection>().forward = new Vector3(x, 0f, z).normalized;
        }

        public static void Press(string skill, float wait = 0f)
        {
            InputBankTest input = Pucci.inputBank;
            switch (skill)
            {
                case "primary": input.skill1.down = true; break;
                case "secondary": input.skill2.down = true; break;
                case "utility": input.skill3.down = true; break;
                case "special": input.skill4.down = true; break;
                case "standspecial": Input.Press(ExtraSkillSlot.standSpecialKey); break;
                case "ultimate": Input.Press(ExtraSkillSlot.ultimateKey); break;
            }
            EngineHost.Step();
            input.skill1.down = input.skill2.down = input.skill3.down = input.skill4.down = false;
            EngineHost.Run(wait);
        }

        public static float Lost(CharacterBody body) => body.healthComponent.fullCombinedHealth - body.healthComponent.health;
    }
}
