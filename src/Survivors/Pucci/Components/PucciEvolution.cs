/*
 * Tracks Pucci's stand stage for a run and turns it into stats, skills and visuals. The server
 * keeps stage, soul count and the reset flag on a Progress component attached to the master, and
 * Publish mirrors them as buff counts on the body because the body is all that clients receive. On
 * the server, Start republishes saved progress to each new body, and FixedUpdate reads the run's
 * stage clear count once, after a short delay. Update runs on every instance: when the stage buff
 * changes it swaps the stand model, colour, dash rule and skill overrides. The static hooks added
 * by Init turn the stage and Acceleration buffs into stat bonuses and apply disc effects.
 */
using BepInEx.Configuration;
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.SkillStates;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Pucci.Components
{
    // Three stages: 0 White Snake, 1 C-Moon, 2 Made in Heaven.
    // Every three stage clears advance one stage.
    public class PucciEvolution : MonoBehaviour
    {
        /// <summary>
        /// Also sets the stage count: Stage is capped at this value, the stage-indexed arrays are
        /// read at 0..2, and the hotkey cycles modulo MaxStage + 1.
        /// </summary>
        public const int MaxStage = 2;

        /// <summary>
        /// DevSwitch treats a null entry as switched off.
        /// </summary>
        public static ConfigEntry<bool> devSwitchEnabled;
        public static ConfigEntry<KeyboardShortcut> devSwitchKey;
        /// <summary>
        /// This flag is static, so it is shared by every instance. DevSwitch sets it and the next
        /// Update on any instance clears it, which suppresses the stage-change announcement.
        /// </summary>
        static bool devSwitched;

        /// <summary>
        /// Subscribes the static handlers to global events. Each call adds another subscription.
        /// </summary>
        public static void Init()
        {
            RecalculateStatsAPI.GetStatCoefficients += GetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
        }

        /// <summary>
        /// The `is var` pattern always matches. The result is the stage buff count capped at
        /// MaxStage, so a count of 5 reads as 2, and a missing body reads as 0.
        /// </summary>
        public int Stage => body && body.GetBuffCount(PucciAssets.stageBuff) is var stage
            ? Mathf.Min(stage, MaxStage) : 0;

        #region persistence

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            standUser = GetComponent<StandUser>();
        }

        void Start()
        {
            // A body rebuilt after a stage transition starts with no buffs, so the master's stored
            // progress is copied back onto it.
            if (NetworkServer.active) Publish(GetProgress());
        }

        // Progress lives on the master because the body is rebuilt on a stage transition.
        Progress GetProgress()
        {
            var master = body ? body.master : null;
            if (!master) return null;
            var progress = master.GetComponent<Progress>();
            // On first use the Progress component is created with stage 0, 0 souls and the reset
            // unused.
            return progress ? progress : master.gameObject.AddComponent<Progress>();
        }

        void Publish(Progress progress)
        {
            if (!progress) return;
            body.SetBuffCount(PucciAssets.stageBuff.buffIndex, progress.stage);
            // At Made in Heaven there is nothing left to evolve into, so the souls buff is
            // cleared.
            body.SetBuffCount(PucciAssets.soulsBuff.buffIndex, progress.stage >= MaxStage
                ? 0 : progress.souls);
            body.SetBuffCount(PucciAssets.resetUsedBuff.buffIndex, progress.resetUsed ? 1 : 0);
        }

        // Read from the body because clients only receive the body's buffs.
        public bool ResetUsed => body && body.HasBuff(PucciAssets.resetUsedBuff);

        public void ServerUseReset()
        {
            // Runs only on the server. The flag reaches clients through the buff written by
            // Publish, and ResetUsed reads that buff.
            var progress = GetProgress();
            if (!progress) return;
            progress.resetUsed = true;
            Publish(progress);
        }
        #endregion

        #region stage clears

        void FixedUpdate()
        {
            // evolveTimer starts at 1.5 s and is never raised again, so the evaluation runs once
            // per body and is skipped for good after a hotkey switch sets the timer to 0.
            if (!NetworkServer.active || evolveTimer <= 0f) return;
            evolveTimer -= Time.fixedDeltaTime;
            if (evolveTimer > 0f || !Run.instance) return;
            var progress = GetProgress();
            if (!progress) return;
            int clears = Run.instance.stageClearCount;
            // With stagesPerEvolution at 3, 7 clears give stage min(2, 2) = 2 and 7 % 3 = 1 soul.
            // A 20-clear run still caps at stage 2.
            int stage = Mathf.Min(clears / PucciStaticValues.stagesPerEvolution, MaxStage);
            progress.souls = clears % PucciStaticValues.stagesPerEvolution;
            // The stage can only rise here, so a lower value from the clear count never undoes
            // progress. A jump from 0 straight to 2 sends only the Made in Heaven message.
            if (stage > progress.stage)
            {
                progress.stage = stage;
                Chat.SendBroadcastChat(new Chat.SimpleChatMessage {
                    baseToken = PucciSurvivor.PUCCI_PREFIX
                    + (progress.stage == 1 ? "EVOLVE_CMOON" : "EVOLVE_MIH"),
                });
            }
            Publish(progress);
        }
        #endregion

        #region Development switches

        // The hotkey steps forwards through the stands, wrapping back to the first.
        void DevSwitch()
        {
            // Acts only on the host's own body, because it needs both server activity and
            // effective authority.
            if (devSwitchEnabled == null || !devSwitchEnabled.Value
                || !NetworkServer.active || !body.hasEffectiveAuthority
                || !devSwitchKey.Value.IsDown()) return;
            var progress = GetProgress();
            if (!progress) return;
            // Cycles 0 → 1 → 2 → 0 and clears the reset flag so each stage can be tried fresh.
            progress.stage = ((progress.stage + 1) % (MaxStage + 1));
            progress.resetUsed = false;
            evolveTimer = 0f;
            devSwitched = true;
            Publish(progress);
            // AddMessage posts to the local chat only. The index is safe because the stage has
            // just been reduced modulo 3.
            Chat.AddMessage("<color=#aaffaa>Pucci's stand: "
                + new[] { "White Snake", "C-Moon", "Made in Heaven" }[progress.stage] + "</color>");
        }

        void Update()
        {
            DevSwitch();
            int stage = Stage;
            // shownStage starts at -1, so the first Update always applies the current stage.
            // Without a StandUser it returns early and retries every frame.
            if (stage == shownStage || !standUser) return;
            bool changed = shownStage >= 0;
            shownStage = stage;

            // A stage without its own model keeps the current one
            var model = PucciAssets.standModels[stage];
            if (model) standUser.SetStandModel(model);
            // standColors must hold an entry for each of the three stages.
            standUser.StandColor = PucciFX.standColors[stage];

            // C-Moon does not dash while sprinting.
            standUser.DashWhileSprinting = stage != 1;

            // Each stage's variants override the stand special and ultimate slots.
            var extra = GetComponent<ExtraSkillSlot>();
            if (extra)
            {
                // Index 0 of each array is the base skill. Stages 1 and 2 put their own entry over
                // it.
                Override(extra.standSpecial, PucciSurvivor.standSpecialDefs, stage);
                Override(extra.skill, PucciSurvivor.ultimateDefs, stage);
            }

            // Reading and clearing here consumes the static flag that DevSwitch set.
            bool switched = devSwitched;
            devSwitched = false;
            // The first sighting and hotkey switches are not announced; the cutscene only plays
            // for the owning player.
            if (changed && !switched)
            {
                // The Death interrupt priority lets the cutscene replace almost any state the Body
                // machine is in.
                if (body.hasEffectiveAuthority && stage >= 1
                    && EntityStateMachine.FindByCustomName(gameObject, "Body") is var machine && machine)
                    machine.SetInterruptState(new PucciCutscene(), InterruptPriority.Death);

                // Transmit is false, so each instance spawns the shrine effect locally rather than
                // the server broadcasting it.
                EffectManager.SimpleEffect(LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ShrineUseEffect"),
                    body.corePosition, Quaternion.identity, false);
            }
        }

        void Override(GenericSkill slot, SkillDef[] defs, int stage)
        {
            // A slot that is missing on this body is skipped.
            if (!slot) return;
            // Removes every stage variant first, so at most one override from this component is
            // active. Stage 0 leaves the base skill in place.
            for (int i = 1; i < defs.Length; i++)
                if (defs[i]) slot.UnsetSkillOverride(this, defs[i], GenericSkill.SkillOverridePriority.Upgrade);
            if (stage > 0 && defs[stage])
                slot.SetSkillOverride(this, defs[stage], GenericSkill.SkillOverridePriority.Upgrade);
        }
        #endregion

        #region buffs

        /// <summary>
        /// This reads the raw buff count, not the capped Stage, so an over-large count scales the
        /// damage bonus further.
        /// </summary>
        static void GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            int stage = sender.GetBuffCount(PucciAssets.stageBuff);
            if (stage > 0)
            {
                args.damageMultAdd += PucciStaticValues.damagePerStage * stage;
                if (stage >= MaxStage)
                {
                    args.moveSpeedMultAdd += PucciStaticValues.madeInHeavenMoveSpeed;
                    args.attackSpeedMultAdd += PucciStaticValues.madeInHeavenAttackSpeed;
                }
            }

            // The Acceleration zone. All three scale with the stack count.
            int acceleration = sender.GetBuffCount(PucciAssets.accelerationBuff);
            if (acceleration > 0)
            {
                args.moveSpeedMultAdd += PucciStaticValues.accelerationMoveSpeedPerLevel * acceleration;
                args.attackSpeedMultAdd += PucciStaticValues.accelerationAttackSpeedPerLevel * acceleration;
                // Subtracting from cooldownMultAdd shortens cooldowns by this amount per stack.
                args.cooldownMultAdd -= PucciStaticValues.accelerationCooldownPerLevel * acceleration;
            }
        }

        /// <summary>
        /// Self-damage and hits with a proc coefficient of 0 restore nothing. A hit at 0.5 restores
        /// half of accelerationRestorePerHit.
        /// </summary>
        static void OnServerDamageDealt(DamageReport report)
        {
            // Restore is scaled by proc coefficient so each hit of a multi-hit attack doesn't pay it out in full.
            if (report.attackerBody && report.victimBody != report.attackerBody
                    && report.damageInfo.procCoefficient > 0f
                    && report.attackerBody.GetBuffCount(PucciAssets.accelerationBuff) > 0
                    && report.attackerBody.GetComponent<StandUser>() is var standUser && standUser)
                standUser.Restore(PucciStaticValues.accelerationRestorePerHit * report.damageInfo.procCoefficient);

            // Everything below applies only to hits carrying the disc damage type, and needs both
            // bodies present.
            if (!report.victimBody || !report.attackerBody
                || !DamageAPI.HasModdedDamageType(report.damageInfo, PucciAssets.discDamageType)) return;
            // Discs cripple and weaken at every stage.
            report.victimBody.AddTimedBuff(RoR2Content.Buffs.Cripple, PucciStaticValues.discStealDuration);
            report.victimBody.AddTimedBuff(RoR2Content.Buffs.Weak, PucciStaticValues.discStealDuration);

            // From C-Moon on, disc hits also launch the victim upward.
            if (report.attackerBody.GetBuffCount(PucciAssets.stageBuff) >= 1
                && report.victim && report.victim.alive)
                report.victim.TakeDamageForce(Vector3.up * PucciStaticValues.cMoonLaunchForce, true, true);
        }
        #endregion

        /// <summary>
        /// Lives on the master's GameObject, so it outlasts each body. It is private, so it is
        /// reached only through GetProgress.
        /// </summary>
        class Progress : MonoBehaviour
        {
            public int stage;
            public int souls;
            public bool resetUsed;
        }

        /// <summary>
        /// Holds the last stage Update applied, and -1 before the first application.
        /// </summary>
        int shownStage = -1;
        float evolveTimer = 1.5f;
        CharacterBody body;
        StandUser standUser;
    }
}
