/*
 * These xUnit tests drive the Pucci survivor through the Game helper: each restarts the run,
 * spawns monsters on the ground plane, aims, presses skills and advances engine time, then checks
 * health lost, buffs, states, teams or stand gauge. Expected damage is written as a multiple of
 * Pucci's damage, read after the run restarts. The number passed to Begin picks the stand by
 * development switches: 0 for the first, 1 for the one the tests call C-Moon, 2 for Made in
 * Heaven. All tests share static game state, which is why the assembly turns off parallel test
 * runs.
 */
using EntityStates;
using Asset = JJBAMod.Modules.Asset;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci;
using JJBAMod.Survivors.Pucci.Components;
using JJBAMod.Survivors.Pucci.SkillStates;
using RoR2;
using Language = RoR2.Language;
using Object = UnityEngine.Object;
using RoR2.CharacterAI;
using UnityEngine;
using Xunit;
using static JJBAPucci.Tests.Game;

namespace JJBAPucci.Tests
{
    public class PucciTests
    {
        /// <summary>
        /// Crit chance goes to zero and stats are recomputed so that no hit crits at random and
        /// every damage check is an exact multiple of Pucci's damage.
        /// </summary>
        private static CharacterBody Begin(int stand = 0)
        {
            CharacterBody pucci = Start(stand);
            pucci.baseCrit = 0f;
            pucci.RecalculateStats();
            return pucci;
        }

        [Fact]
        public void Load_registers_Pucci_and_binds_the_config_and_a_bundle_without_him_skips_him()
        {
            Begin();
            Assert.NotNull(BodyCatalog.FindBodyPrefab("TeltelixPucciBody"));
            Assert.Contains("JJBAPucci.bnk", AkSoundEngine.loadedBanks);
            Assert.False(PucciEvolution.devSwitchEnabled.Value);
            Assert.Equal(KeyCode.F8, PucciEvolution.devSwitchKey.Value.MainKey);
            Assert.Contains("Enable Stand Switching", File.ReadAllText(Path.Combine(ConfigDirectory, "com.teltelix.JJBAPucci.cfg")));

            // A fresh folder whose "jjbapucci" file lists a single texture is added as a bundle
            // folder; initializing the survivor again through JJBAPlugin.Safely must then leave a
            // log line containing "skipping him".
            string empty = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(empty, "jjbapucci"), "texture texPucciIcon\n");
            Asset.AddBundleFolder(empty);
            JJBAMod.JJBAPlugin.Safely(() => new PucciSurvivor().Initialize());
            Assert.Contains(Log, line => line.Contains("skipping him"));
        }

        [Fact]
        public void Survivor_spawns_with_his_tokens_skills_and_stand()
        {
            CharacterBody pucci = Begin();
            Assert.Equal("Enrico Pucci", Language.GetString(pucci.baseNameToken));
            Assert.Equal(TeamIndex.Player, pucci.teamComponent.teamIndex);
            Assert.Equal("Stand Strike", Language.GetString(pucci.skillLocator.primary.skillDef.skillNameToken));
            Assert.Equal("Stand Disc", Language.GetString(pucci.skillLocator.secondary.skillDef.skillNameToken));
            Assert.Equal("Stand Charge", Language.GetString(pucci.skillLocator.utility.skillDef.skillNameToken));
            Assert.Equal("Stand Barrage", Language.GetString(pucci.skillLocator.special.skillDef.skillNameToken));
            ExtraSkillSlot extra = pucci.GetComponent<ExtraSkillSlot>();
            Assert.Equal("Command Disc", Language.GetString(extra.standSpecial.skillDef.skillNameToken));
            Assert.Equal("Melting Hallucination", Language.GetString(extra.skill.skillDef.skillNameToken));
            Assert.True(Stand.StandObject);
            // The stand starts with a gauge of 130, checked to one decimal.
            Assert.Equal(130f, Stand.Gauge, 1);
        }

        [Fact]
        public void Primary_sends_the_stand_to_a_locked_target_and_else_punches_with_his_own_arm()
        {
            CharacterBody pucci = Begin();
            CharacterBody far = Monster(20f, 0f);
            CharacterBody near = Monster(8f, 0f);
            Aim(8f, 0f);
            Press("primary", 1f);
            Assert.Equal(2.5f * pucci.damage, Lost(near), 2);
            Assert.Equal(0f, Lost(far));

            // With the whole gauge spent, the primary is checked on a monster 2 m behind, which
            // should take 1.2 times Pucci's damage.
            CharacterBody close = Monster(-2f, 0f);
            Aim(-2f, 0f);
            Stand.Spend(Stand.Gauge);
            Press("primary", 1f);
            Assert.Equal(1.2f * pucci.damage, Lost(close), 2);
        }

        /// <summary>
        /// The special should take 30 from the gauge, compared to whole units.
        /// </summary>
        [Fact]
        public void Stand_skills_spend_the_gauge_and_are_refused_when_it_cannot_pay()
        {
            Begin();
            Monster(6f, 0f);
            Aim(6f, 0f);
            float before = Stand.Gauge;
            Press("special");
            Assert.Equal(before - 30f, Stand.Gauge, 0);

            Begin();
            // This leaves a gauge of 20. The 30-cost special and both extra slots must refuse,
            // while the utility (cost 18, checked in the utility test) still works; after 5 more
            // are spent the gauge is 15, below 18, so the utility refuses too.
            Stand.Spend(Stand.Gauge - 20f);
            Assert.False(Pucci.skillLocator.special.IsReady());
            Assert.False(Pucci.GetComponent<ExtraSkillSlot>().standSpecial.IsReady());
            Assert.False(Pucci.GetComponent<ExtraSkillSlot>().skill.IsReady());
            Assert.True(Pucci.skillLocator.utility.IsReady());
            Stand.Spend(5f);
            Assert.False(Pucci.skillLocator.utility.IsReady());
        }

        [Fact]
        public void Secondary_disc_hits_cripples_and_weakens()
        {
            CharacterBody pucci = Begin();
            CharacterBody monster = Monster(10f, 0f);
            Aim(10f, 0f);
            Press("secondary", 1f);
            // A hit of 3 times Pucci's damage; the cripple must be gone 4 s after the 1 s already
            // run, about 5 s after the press.
            Assert.Equal(3f * pucci.damage, Lost(monster), 2);
            Assert.True(monster.HasBuff(RoR2Content.Buffs.Cripple));
            Assert.True(monster.HasBuff(RoR2Content.Buffs.Weak));
            EngineHost.Run(4f);
            Assert.False(monster.HasBuff(RoR2Content.Buffs.Cripple));
        }

        [Fact]
        public void Secondary_is_a_bursting_rock_for_CMoon_and_three_launching_discs_for_Made_in_Heaven()
        {
            // The C-Moon rock must also hit a monster 4 m to the side of the aim line for the same
            // 5 times Pucci's damage, so the burst covers an area.
            CharacterBody pucci = Begin(1);
            CharacterBody hit = Monster(10f, 0f);
            CharacterBody beside = Monster(10f, 4f);
            Aim(10f, 0f);
            Press("secondary", 1f);
            Assert.Equal(5f * pucci.damage, Lost(hit), 2);
            Assert.Equal(5f * pucci.damage, Lost(beside), 2);

            pucci = Begin(2);
            // Three monsters 20 m out at -8°, 0° and +8° from the aim: side = 20·sin 8° ≈ 2.78 and
            // ahead = 20·cos 8° ≈ 19.81. Each disc must deal 3 times Pucci's damage, and the
            // middle monster must be launched, moving up or already above the ground.
            float side = 20f * Mathf.Sin(8f * Mathf.Deg2Rad), ahead = 20f * Mathf.Cos(8f * Mathf.Deg2Rad);
            CharacterBody[] fan = { Monster(ahead, -side), Monster(20f, 0f), Monster(ahead, side) };
            Aim(20f, 0f);
            Press("secondary", 1f);
            Assert.All(fan, monster => Assert.Equal(3f * pucci.damage, Lost(monster), 2));
            Assert.True(fan[1].characterMotor.velocity.y > 0f || fan[1].transform.position.y > 0f);
        }

        [Fact]
        public void Utility_dashes_behind_the_stand_and_Made_in_Heaven_blinks_cutting_four_times()
        {
            CharacterBody pucci = Begin();
            CharacterBody monster = Monster(4f, 0f);
            Aim(4f, 0f);
            // The utility costs 18 gauge at once; its hit of 3.5 times Pucci's damage is checked
            // after one more second.
            float gauge = Stand.Gauge;
            Press("utility");
            Assert.Equal(gauge - 18f, Stand.Gauge, 0);
            EngineHost.Run(1f);
            Assert.Equal(3.5f * pucci.damage, Lost(monster), 2);

            // For Made in Heaven the blink must end at x = 24, twice the monster's distance of 12,
            // leave at least one streak effect, and cut the monster on its path four times at 2.2
            // each, 8.8 times Pucci's damage in all. The monster 8 m off the path must take
            // nothing.
            pucci = Begin(2);
            CharacterBody along = Monster(12f, 0f);
            CharacterBody aside = Monster(12f, 8f);
            Aim(12f, 0f);
            Press("utility", 0.5f);
            Assert.Equal(24f, pucci.footPosition.x, 0);
            Assert.NotEmpty(Object.FindObjectsOfType<PucciFX.Streak>());
            Assert.Equal(4f * 2.2f * pucci.damage, Lost(along), 2);
            Assert.Equal(0f, Lost(aside));
        }

        [Fact]
        public void Special_barrage_lands_twelve_hits_then_the_finisher()
        {
            CharacterBody pucci = Begin();
            // A champion so the target lives through the whole barrage, since it has five times
            // the health.
            CharacterBody monster = Monster(6f, 0f, boss: true);
            Aim(6f, 0f);
            Press("special", 4f);
            // Twelve hits at 0.7 plus a finisher at 5 make 13.4 times Pucci's damage, checked to
            // one decimal.
            Assert.Equal((12f * 0.7f + 5f) * pucci.damage, Lost(monster), 1);
        }

        [Fact]
        public void Stand_special_commands_a_monster_and_stuns_a_boss()
        {
            // An ordinary monster joins Pucci's team, then must be back on the monster team 12 s
            // later.
            CharacterBody pucci = Begin();
            CharacterBody monster = Monster(6f, 0f);
            Aim(6f, 0f);
            Press("standspecial", 1f);
            Assert.Equal(TeamIndex.Player, monster.teamComponent.teamIndex);
            EngineHost.Run(12f);
            Assert.Equal(TeamIndex.Monster, monster.teamComponent.teamIndex);

            // A champion is not turned: it takes 10 times Pucci's damage, keeps its team and must
            // be in StunState on its "Body" machine.
            pucci = Begin();
            CharacterBody boss = Monster(6f, 0f, boss: true);
            Aim(6f, 0f);
            Press("standspecial", 0.5f);
            Assert.Equal(10f * pucci.damage, Lost(boss), 2);
            Assert.Equal(TeamIndex.Monster, boss.teamComponent.teamIndex);
            Assert.IsType<StunState>(EntityStateMachine.FindByCustomName(boss.gameObject, "Body").state);
        }

        [Fact]
        public void Stand_special_inverts_for_CMoon_with_a_smaller_share_for_bosses()
        {
            // C-Moon's hit deals 5 times Pucci's damage plus 25% of the target's full health, e.g.
            // 75 more on 300. The bleed it leaves must raise the loss over the next second.
            CharacterBody pucci = Begin(1);
            CharacterBody monster = Monster(6f, 0f);
            CharacterBody boss = Monster(-6f, 0f, boss: true);
            Aim(6f, 0f);
            Press("standspecial", 0.5f);
            float first = Lost(monster);
            Assert.Equal(5f * pucci.damage + 0.25f * monster.healthComponent.fullCombinedHealth, first, 0);
            Assert.True(monster.HasBuff(RoR2Content.Buffs.Bleeding));
            EngineHost.Run(1f);
            Assert.True(Lost(monster) > first);

            // The stock is refilled and 100 gauge restored so the skill can be used again right
            // away, now on the champion behind Pucci. It should take 5 times Pucci's damage plus
            // only 6% of its full health, e.g. 90 on 1500.
            pucci.GetComponent<ExtraSkillSlot>().standSpecial.stock = 1;
            Stand.Restore(100f);
            Aim(-6f, 0f);
            Press("standspecial", 0.4f);
            Assert.Equal(5f * pucci.damage + 0.06f * boss.healthComponent.fullCombinedHealth, Lost(boss), 0);
        }

        [Fact]
        public void Stand_special_accelerates_time_for_Made_in_Heaven_through_three_levels_then_off()
        {
            // The monster is placed 60 m away, yet it is still slowed.
            CharacterBody pucci = Begin(2);
            CharacterBody monster = Monster(60f, 0f);
            float speed = pucci.moveSpeed;
            Press("standspecial", 0.6f);
            Assert.Equal(1, pucci.GetBuffCount(PucciAssets.accelerationBuff));
            // The measured speed already includes Made in Heaven's +30% (see the move speed test),
            // so one level, adding 0.4 to the same sum, gives speed × 1.7 / 1.3 ≈ speed × 1.31.
            Assert.Equal(speed * (1f + 0.3f + 0.4f) / 1.3f, pucci.moveSpeed, 1);
            Assert.True(monster.HasBuff(RoR2Content.Buffs.Slow50));
            Press("standspecial", 0.6f);
            Press("standspecial", 0.6f);
            Assert.Equal(3, pucci.GetBuffCount(PucciAssets.accelerationBuff));
            Assert.True(monster.HasBuff(RoR2Content.Buffs.Slow80));
            // At three levels the gauge must drain by 15 over one second; a fourth press must
            // clear every level.
            float gauge = Stand.Gauge;
            EngineHost.Run(1f);
            Assert.Equal(gauge - 15f, Stand.Gauge, 0);
            Press("standspecial", 0.1f);
            Assert.Equal(0, pucci.GetBuffCount(PucciAssets.accelerationBuff));
        }

        [Fact]
        public void Ultimate_hallucination_slows_and_cripples_within_thirty_metres_and_cloaks()
        {
            // Monsters at 20 m and 40 m, one inside and one outside the 30 m radius.
            CharacterBody pucci = Begin();
            CharacterBody near = Monster(20f, 0f);
            CharacterBody far = Monster(40f, 0f);
            Press("ultimate", 1.2f);
            Assert.True(near.HasBuff(RoR2Content.Buffs.Slow80) && near.HasBuff(RoR2Content.Buffs.Cripple));
            Assert.False(far.HasBuff(RoR2Content.Buffs.Slow80));
            Assert.True(pucci.HasBuff(RoR2Content.Buffs.Cloak));
        }

        [Fact]
        public void Ultimate_gravity_for_CMoon_damages_within_its_field_each_second()
        {
            // A champion stands inside the field at 20 m so it lives through every tick; the other
            // monster is outside at 30 m.
            CharacterBody pucci = Begin(1);
            CharacterBody inside = Monster(20f, 0f, boss: true);
            CharacterBody outside = Monster(30f, 0f);
            Press("ultimate", 0.6f);
            Assert.NotNull(pucci.GetComponent<PucciGravityVisual>());
            Assert.Equal(2, Object.FindObjectsOfType<LineRenderer>().Length);
            Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), particles => particles.name == "Rain" && particles.isPlaying);
            // After 0.6 s plus 8.5 s the monster inside must have taken eight ticks of 2.5, 20
            // times Pucci's damage, and by then the field component must be gone.
            EngineHost.Run(8.5f);
            Assert.Equal(8f * 2.5f * pucci.damage, Lost(inside), 0);
            Assert.Equal(0f, Lost(outside));
            Assert.Null(pucci.GetComponent<PucciGravityField>());
        }

        [Fact]
        public void Ultimate_universe_reset_speeds_time_then_loops_the_run_once()
        {
            Begin(2);
            // One stage is cleared first so the run is off its starting scene; the check after the
            // reset, a scene from the starting group, would otherwise pass without any loop.
            GameHost.ClearStage();
            EngineHost.Run(1f);
            Press("ultimate", 4f);
            Assert.True(Time.timeScale > 1f);
            Assert.Contains(Object.FindObjectsOfType<MeshRenderer>(), sky => sky.sharedMaterial.mainTexture?.name == "PucciUniverseSky");
            EngineHost.Run(4.5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains(Run.instance.sceneDef, Run.instance.startingSceneGroup.sceneEntries.Select(entry => entry.sceneDef));
            Assert.Contains(Chat.readOnlyLog, line => line.Contains("The universe begins again"));
            // The reset is used up, and the extra skill must not be ready afterwards.
            Assert.True(Pucci.GetComponent<PucciEvolution>().ResetUsed);
            Assert.False(Pucci.GetComponent<ExtraSkillSlot>().skill.IsReady());
        }

        [Fact]
        public void Evolution_every_three_clears_with_its_bonuses_chat_and_skills_and_the_cutscene_nullifies()
        {
            CharacterBody pucci = Begin();
            float damage = pucci.damage;
            // Each stage clear respawns the body, so after three clears and a step the test takes
            // the current body again and no longer uses the one from Begin.
            for (int i = 0; i < 3; i++)
                GameHost.ClearStage();
            EngineHost.Step();
            pucci = Pucci;
            // Monsters at 50 m and 100 m: only the nearer one must be nullified while the cutscene
            // plays.
            CharacterBody near = Monster(50f, 0f);
            CharacterBody far = Monster(100f, 0f);
            EngineHost.Run(1.6f);
            Assert.Equal(1, pucci.GetComponent<PucciEvolution>().Stage);
            // The C-Moon stage raises damage by 20%, compared with the damage read before the
            // clears.
            Assert.Equal(1.2f * damage, pucci.damage, 2);
            Assert.Contains(Chat.readOnlyLog, line => line.Contains("White Snake has become C-MOON."));
            ExtraSkillSlot extra = pucci.GetComponent<ExtraSkillSlot>();
            Assert.Equal("Surface Inversion", Language.GetString(extra.standSpecial.skillDef.skillNameToken));
            Assert.Equal("Gravity", Language.GetString(extra.skill.skillDef.skillNameToken));

            Assert.IsType<PucciCutscene>(EntityStateMachine.FindByCustomName(pucci.gameObject, "Body").state);
            Assert.Contains("C-MOON", GUI.drawnThisFrame);
            Assert.True(near.HasBuff(RoR2Content.Buffs.Nullified));
            Assert.False(far.HasBuff(RoR2Content.Buffs.Nullified));
            // The cutscene is waited out for (121 + 91) / 30 ≈ 7.07 s; after that the body must be
            // back in GenericCharacterMain and the nullify gone.
            EngineHost.Run((121f + 91f) / 30f);
            Assert.IsType<GenericCharacterMain>(EntityStateMachine.FindByCustomName(pucci.gameObject, "Body").state);
            Assert.False(near.HasBuff(RoR2Content.Buffs.Nullified));
        }

        [Fact]
        public void Made_in_Heaven_adds_move_and_attack_speed()
        {
            CharacterBody pucci = Begin();
            float damage = pucci.damage, move = pucci.moveSpeed, attack = pucci.attackSpeed;
            // Two switches reach Made in Heaven on the same body, which must have 1.4 times its
            // damage, 1.3 times its move speed and 1.2 times its attack speed.
            SwitchStand();
            SwitchStand();
            Assert.Equal(1.4f * damage, pucci.damage, 2);
            Assert.Equal(1.3f * move, pucci.moveSpeed, 2);
            Assert.Equal(1.2f * attack, pucci.attackSpeed, 2);
        }

        [Fact]
        public void Development_switch_cycles_the_stand_only_when_enabled_and_gives_the_reset_back()
        {
            CharacterBody pucci = Begin();
            // A press of F8 while the config switch is off must leave the stage at 0.
            Input.Press(KeyCode.F8);
            EngineHost.Step();
            PucciEvolution evolution = pucci.GetComponent<PucciEvolution>();
            Assert.Equal(0, evolution.Stage);
            SwitchStand();
            Assert.Equal(1, evolution.Stage);
            // A development switch gives no cutscene: the body stays in GenericCharacterMain.
            Assert.IsType<GenericCharacterMain>(EntityStateMachine.FindByCustomName(pucci.gameObject, "Body").state);
            SwitchStand();
            // Once the reset is marked used, three more switches go from 2 through 0 and 1 back to
            // 2. The stage must then be 2 and the reset available again.
            evolution.ServerUseReset();
            SwitchStand();
            SwitchStand();
            SwitchStand();
            Assert.Equal(2, evolution.Stage);
            Assert.False(evolution.ResetUsed);
        }

        [Fact]
        public void AI_master_carries_his_skill_drivers()
        {
            Begin();
            GameObject master = MasterCatalog.FindMasterPrefab("TeltelixPucciMonsterMaster");
            Assert.Equal(BodyCatalog.FindBodyPrefab("TeltelixPucciBody"), master.GetComponent<CharacterMaster>().bodyPrefab);
            Assert.NotNull(master.GetComponent<BaseAI>());
            // The AI's drivers must come in this order, the last with no skill slot.
            Assert.Equal(new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special, SkillSlot.None },
                master.GetComponents<AISkillDriver>().Select(driver => driver.skillSlot));
        }
    }
}
