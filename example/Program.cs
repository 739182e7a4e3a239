// The start: a short console program that does the host's part around JJBAPucci.dll. It loads the plugins as
// BepInEx would, lets the game (the stand-in in stubs/) load their content, starts a run as Pucci, then plays the
// commands typed on standard input, one a line (see README).
using BepInEx.Bootstrap;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;
using RoR2;
using UnityEngine;

namespace JJBAPucci.Example
{
    public static class Program
    {
        /// <summary>
        /// Monsters spawned by the enemy and boss commands, in spawn order; Start empties the list,
        /// and Status drops destroyed ones before numbering them from 1.
        /// </summary>
        private static readonly List<CharacterBody> monsters = new List<CharacterBody>();
        /// <summary>
        /// Counts the chat log entries already printed, so that ShowChat prints each message only
        /// once.
        /// </summary>
        private static int chatShown;

        public static void Main()
        {
            // Log lines from BepInEx sources and Unity's Debug are echoed to the console with
            // their level or prefix.
            BepInEx.Logging.Logger.onLog += (level, source, data) => Console.WriteLine("[" + level + ":" + source + "] " + data);
            Debug.onLog += line => Console.WriteLine("[Unity] " + line);

            Load(Path.Combine(AppContext.BaseDirectory, "BepInEx", "config"));
            CharacterBody pucci = Start();
            // Unity's bool conversion treats a null body and a destroyed body alike as missing.
            if (!pucci)
            {
                Console.WriteLine("Pucci is not a survivor here; nothing to play.");
                return;
            }
            Console.WriteLine("Pucci spawned: " + Language.GetString(pucci.baseNameToken) + " on " + Run.instance.sceneDef.cachedName);
            ShowChat();

            string line;
            // Input is read until it ends, so a file piped into the program plays through and then
            // the program exits.
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    Play(line);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.WriteLine("? " + line + "  (commands: enemy|boss|aim|move X Z, press SKILL, key NAME, wait SECONDS, clear, status)");
                }
                // New chat lines are printed after every input line, including lines that failed.
                ShowChat();
            }
        }

        // The host's part: BepInEx loads the plugins out of the DLL's folder, then the game loads their content.
        public static void Load(string configDirectory)
        {
            // The plugins are loaded before LoadContent, so the content pack provider JJBAPlugin
            // registers while loading is in place when the game collects content.
            Chainloader.LoadPlugins(Path.Combine(AppContext.BaseDirectory, "JJBAPucci.dll"), configDirectory);
            GameHost.LoadContent();
        }

        // A run as Pucci on a first stage, once his spawn is over.
        public static CharacterBody Start()
        {
            // Monsters from an earlier run are forgotten before the new run starts.
            monsters.Clear();
            GameHost.StartRun("TeltelixPucciBody");
            // One second of engine time lets the spawn finish, so the body read next is the
            // playable one; it may still be null.
            EngineHost.Run(1f);
            return GameHost.player.GetBody();
        }

        public static CharacterBody Play(string line)
        {
            // Empty entries are dropped, so extra spaces don't matter: "  move 1  0 " becomes
            // ["move", "1", "0"].
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # do nothing and return null.
            return words.Length == 0 || words[0].StartsWith("#") ? null : Play(words);
        }

        private static CharacterBody Play(string[] words)
        {
            // The body is fetched again on every command rather than kept from Start.
            CharacterBody pucci = GameHost.player.GetBody();
            switch (words[0])
            {
                case "enemy":
                case "boss":
                    // Point reads X and Z from the next two words, and the word "boss" makes the
                    // spawn a boss; the new monster is returned.
                    monsters.Add(GameHost.SpawnMonster(Point(words), words[0] == "boss"));
                    return monsters[monsters.Count - 1];
                case "aim":
                    // The target is raised to Pucci's core height, so the aim is level: "aim 10 0"
                    // with the core at y = 1 aims at (10, 1, 0).
                    Vector3 to = Point(words) + Vector3.up * pucci.corePosition.y;
                    pucci.inputBank.aimDirection = (to - pucci.corePosition).normalized;
                    // The facing is the same direction flattened onto the ground plane, measured
                    // from the feet.
                    pucci.GetComponent<CharacterDirection>().forward = new Vector3(to.x - pucci.footPosition.x, 0f, to.z - pucci.footPosition.z).normalized;
                    break;
                case "move":
                    // The input is capped at length 1: "move 3 4" gives (3, 0, 4), of length 5,
                    // which becomes (0.6, 0, 0.8), while "move 0.5 0" stays at half speed.
                    pucci.inputBank.moveVector = Vector3.ClampMagnitude(Point(words), 1f);
                    break;
                case "press":
                    Press(pucci.inputBank, words[1]);
                    break;
                case "key":
                    // Key names are matched ignoring case, and an unknown name throws
                    // ArgumentException. One step then lets the game see the press.
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    EngineHost.Step();
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same under any system locale.
                    EngineHost.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "clear":
                    GameHost.ClearStage();
                    // Stepping once lets the stage change take effect before the scene name is
                    // printed.
                    EngineHost.Step();
                    Console.WriteLine("stage cleared: now " + Run.instance.sceneDef.cachedName);
                    break;
                case "status":
                    Status(pucci);
                    break;
                default:
                    throw new ArgumentException(words[0]);
            }
            // Only the enemy and boss commands return a body; every other command returns null.
            return null;
        }

        private static Vector3 Point(string[] words)
        {
            // X comes from the second word and Z from the third, with Y fixed at 0. A missing word
            // throws IndexOutOfRangeException and a bad number throws FormatException, and Main
            // catches both.
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            return new Vector3(float.Parse(words[1], culture), 0f, float.Parse(words[2], culture));
        }

        // A skill's button is held for one frame; the two extra slots answer their keys.
        private static void Press(InputBankTest input, string skill)
        {
            // The four regular slots are driven through the input bank's flags, and the two extra
            // slots through simulated key presses.
            switch (skill)
            {
                case "primary": input.skill1.down = true; break;
                case "secondary": input.skill2.down = true; break;
                case "utility": input.skill3.down = true; break;
                case "special": input.skill4.down = true; break;
                case "standspecial": Input.Press(ExtraSkillSlot.standSpecialKey); break;
                case "ultimate": Input.Press(ExtraSkillSlot.ultimateKey); break;
                default: throw new ArgumentException(skill);
            }
            EngineHost.Step();
            // The flags are cleared after the single step, so the button counts as held for
            // exactly one frame.
            input.skill1.down = input.skill2.down = input.skill3.down = input.skill4.down = false;
        }

        private static void Status(CharacterBody pucci)
        {
            PucciEvolution evolution = pucci.GetComponent<PucciEvolution>();
            StandUser stand = pucci.GetComponent<StandUser>();
            string[] stands = { "White Snake", "C-Moon", "Made in Heaven" };
            // The stage number indexes the stand names; a body without PucciEvolution shows the
            // first one.
            Console.WriteLine("stand: " + stands[evolution ? evolution.Stage : 0] + "  stages cleared: " + Run.instance.stageClearCount
                + "  scene: " + Run.instance.sceneDef.cachedName);
            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Pucci: health {0:0.#}/{1:0.#}  damage {2:0.##}  move speed {3:0.##}  attack speed {4:0.##}  gauge {5:0.#}",
                pucci.healthComponent.health, pucci.healthComponent.fullHealth, pucci.damage, pucci.moveSpeed, pucci.attackSpeed,
                stand ? stand.Gauge : 0f));
            Console.WriteLine("  buffs: " + Buffs(pucci));
            ExtraSkillSlot extra = pucci.GetComponent<ExtraSkillSlot>();
            // The extra slots are null when the body has no ExtraSkillSlot, and the loop below
            // prints only the slots that exist.
            var slots = new (string, GenericSkill)[]
            {
                ("primary", pucci.skillLocator.primary), ("secondary", pucci.skillLocator.secondary),
                ("utility", pucci.skillLocator.utility), ("special", pucci.skillLocator.special),
                ("standspecial", extra ? extra.standSpecial : null), ("ultimate", extra ? extra.skill : null),
            };
            foreach (var (name, skill) in slots)
                if (skill)
                    Console.WriteLine("  " + name + ": " + Language.GetString(skill.skillDef.skillNameToken) + " (stock " + skill.stock + ")");
            // Destroyed monsters are removed first, so the numbers of later monsters shift down.
            monsters.RemoveAll(monster => !monster);
            for (int i = 0; i < monsters.Count; i++)
            {
                CharacterBody monster = monsters[i];
                Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "monster {0}{1}: team {2}  health {3:0.#}/{4:0.#}{5}  buffs: {6}", i + 1, monster.isChampion ? " (boss)" : "",
                    monster.teamComponent.teamIndex, monster.healthComponent.health, monster.healthComponent.fullHealth,
                    monster.healthComponent.alive ? "" : " dead", Buffs(monster))
                    + (EntityStateMachine.FindByCustomName(monster.gameObject, "Body").state is EntityStates.StunState ? "  stunned" : ""));
            }
        }

        private static string Buffs(CharacterBody body)
        {
            List<string> buffs = new List<string>();
            // Every buff in the catalog is checked; stacking buffs show their count, as in "x3",
            // and a body with no buffs shows "none".
            foreach (BuffDef buff in BuffCatalog.buffDefs)
                if (body.GetBuffCount(buff) > 0)
                    buffs.Add(buff.name + (buff.canStack ? " x" + body.GetBuffCount(buff) : ""));
            return buffs.Count > 0 ? string.Join(", ", buffs) : "none";
        }

        private static void ShowChat()
        {
            // The loop starts from the last count printed, so only entries added since the
            // previous call are printed.
            for (; chatShown < Chat.readOnlyLog.Count; chatShown++)
                Console.WriteLine("[chat] " + Chat.readOnlyLog[chatShown]);
        }
    }
}
