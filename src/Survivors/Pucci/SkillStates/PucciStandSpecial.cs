using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    /// <summary>
    /// Stand special — changes per evolution stage:
    /// 0 command disc, 1 surface inversion, 2+ acceleration.
    /// </summary>
    public class PucciStandSpecial : BaseSkillState
    {
        /// <summary>
        /// Read once in OnEnter, so every later branch uses the stage the skill started with.
        /// </summary>
        private int stage;
        private float duration;
        private StandUser standUser;
        private HurtBox target;
        private bool fired;

        public override void OnEnter()
        {
            base.OnEnter();
            PucciEvolution evolution = GetComponent<PucciEvolution>();
            stage = evolution ? evolution.Stage : 0;

            standUser = GetComponent<StandUser>();
            StandTracker tracker = StandTracker.Of(gameObject);
            // May be null. TargetBody then falls back to a short-range search when the effect
            // fires.
            target = tracker ? tracker.GetTrackingTarget() : null;

            // Stages 0 and 1 pay Stand cost; acceleration at stage 2 and above is free.
            if (standUser && stage < 2)
                standUser.UseStand(PucciStaticValues.standSpecialCost);

            Util.PlaySound(PucciSounds.standSpecial[stage], gameObject);

            switch (stage)
            {
                case 0:
                case 1:
                    // Scaled by attack speed: at attack speed 2 the move lasts 0.35s.
                    duration = 0.7f / attackSpeedStat;
                    PlayAnimation("Gesture, Override", "StandSpecial", "ThrowBomb.playbackRate", duration);
                    if (standUser)
                    {
                        if (target)
                            standUser.BeginTargetedAction(target, duration, 0.25f);
                        else
                            standUser.BeginAction(GetAimRay().direction, 2f, duration);
                        // The Stand aims at the tracked target if there is one, otherwise along
                        // the aim ray.
                        standUser.PlayStandAnimation(stage == 0 ? "Throw" : "Special");
                    }
                    break;

                default:
                {
                    // No animation — the effect is the move. Each use raises the
                    // acceleration level; past the top it resets.
                    duration = 0.15f;
                    // The server cycles the level by adding one to the current buff count. With a
                    // maximum of 3, a count of 2 gives level 3, and a count of 3 gives 4, which
                    // wraps to 0.
                    if (NetworkServer.active)
                    {
                        int level = characterBody.GetBuffCount(PucciAssets.accelerationBuff) + 1;
                        PucciAcceleration.ServerSetLevel(characterBody, level > PucciStaticValues.accelerationMaxLevel ? 0 : level);
                    }
                    // The screen flash is shown only on the peer with authority over this body.
                    if (characterBody.hasEffectiveAuthority)
                        PucciWhiteFlash.Show(0.25f, 0.5f);
                    break;
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The effect fires once, at 45% of the duration (0.315s when duration is 0.7s).
            // `fired` is set on every peer, but the effect runs only on the server.
            if (stage < 2 && !fired && fixedAge >= duration * 0.45f)
            {
                fired = true;
                if (NetworkServer.active)
                {
                    if (stage == 0)
                        CommandDisc();
                    else
                        SurfaceInversion();
                }
            }

            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        /// <summary>
        /// Prefers the tracked target while it is alive. Otherwise it searches for enemies within 8
        /// units and 60° of the aim, in line of sight, nearest first, and takes the first one still
        /// alive.
        /// </summary>
        private CharacterBody TargetBody()
        {
            if (target && target.healthComponent && target.healthComponent.alive)
                return target.healthComponent.body;

            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = true,
                searchOrigin = characterBody.corePosition,
                searchDirection = GetAimRay().direction,
                maxDistanceFilter = 8f,
                maxAngleFilter = 60f,
                sortMode = BullseyeSearch.SortMode.Distance
            };
            search.RefreshCandidates();
            foreach (HurtBox box in search.GetResults())
                if (box.healthComponent && box.healthComponent.alive)
                    return box.healthComponent.body;
            return null;
        }

        private void CommandDisc()
        {
            CharacterBody victim = TargetBody();
            if (!victim)
                return;

            EffectManager.SpawnEffect(PucciAssets.hallucinationEffect, new EffectData
            {
                origin = victim.corePosition,
                scale = 3f
            }, true);

            // Champions, players and bodies without a master can't be commanded;
            // they take a stunning hit instead.
            if (victim.isChampion || victim.isPlayerControlled || !victim.master)
            {
                Damage(victim, PucciStaticValues.commandDiscBossDamageCoefficient * damageStat, DamageType.Stun1s);
                return;
            }

            CommandedByDisc.Apply(victim, GetTeam(), PucciStaticValues.commandDiscDuration);
        }

        private void SurfaceInversion()
        {
            CharacterBody victim = TargetBody();
            if (!victim)
                return;

            // Champions take a smaller share of their health.
            float pct = victim.isChampion ? PucciStaticValues.inversionBossHealthShare : PucciStaticValues.inversionHealthShare;
            float damage = PucciStaticValues.inversionTouchDamageCoefficient * damageStat + victim.healthComponent.fullCombinedHealth * pct;
            Damage(victim, damage, DamageType.BleedOnHit);

            // Each iteration adds a separate 4-second bleed stack.
            for (int i = 0; i < PucciStaticValues.inversionBleedStacks; i++)
                DotController.InflictDot(victim.gameObject, gameObject,
                    victim.mainHurtBox, DotController.DotIndex.Bleed, 4f);

            EffectManager.SpawnEffect(PucciFX.cMoonInversion, new EffectData
            {
                origin = victim.corePosition,
                scale = Mathf.Max(2.5f, victim.radius * 1.5f)
            }, true);
        }

        /// <summary>
        /// Every hit from this skill is tagged as Special damage, with the given base damage type.
        /// </summary>
        private void Damage(CharacterBody victim, float damage, DamageType type)
        {
            victim.healthComponent.TakeDamage(new DamageInfo
            {
                attacker = gameObject,
                inflictor = gameObject,
                damage = damage,
                crit = RollCrit(),
                position = victim.corePosition,
                procCoefficient = 1f,
                damageType = new DamageTypeCombo(type, DamageTypeExtended.Generic, DamageSource.Special),
                damageColorIndex = DamageColorIndex.Default
            });
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>
    /// A Pucci disk's command: the target joins the attacker's team for a few
    /// seconds, and its team and AI target revert when it wears off.
    /// </summary>
    public class CommandedByDisc : MonoBehaviour
    {
        /// <summary>
        /// The team is recorded when the command is first applied and restored when it ends.
        /// </summary>
        private CharacterBody body;
        private TeamIndex originalTeam;
        private float remaining;

        /// <summary>
        /// Reapplying to a body that is already commanded only extends the timer to the longer of
        /// the two. The original team stays as first recorded and the new team argument is ignored.
        /// </summary>
        public static void Apply(CharacterBody victim, TeamIndex team, float duration)
        {
            CommandedByDisc existing = victim.GetComponent<CommandedByDisc>();
            if (existing)
            {
                existing.remaining = Mathf.Max(existing.remaining, duration);
                return;
            }
            CommandedByDisc commanded = victim.gameObject.AddComponent<CommandedByDisc>();
            commanded.body = victim;
            commanded.originalTeam = victim.teamComponent.teamIndex;
            SetTeam(victim, team);
            commanded.remaining = duration;
        }

        /// <summary>
        /// Changes both the master's and the body's team, then clears each AI's current enemy so it
        /// picks a new one from the new team's point of view. A body without a master has no AI to
        /// reset.
        /// </summary>
        private static void SetTeam(CharacterBody body, TeamIndex team)
        {
            if (body.master)
                body.master.teamIndex = team;
            if (body.teamComponent)
                body.teamComponent.teamIndex = team;
            foreach (RoR2.CharacterAI.BaseAI ai in body.master ? body.master.GetComponents<RoR2.CharacterAI.BaseAI>() : new RoR2.CharacterAI.BaseAI[0])
            {
                ai.currentEnemy.Reset();
                ai.ForceAcquireNearestEnemyIfNoCurrentEnemy();
            }
        }

        /// <summary>
        /// Counts down in fixed steps. When the time runs out, the original team is restored only
        /// if the body is still alive, and the component removes itself either way.
        /// </summary>
        private void FixedUpdate()
        {
            remaining -= Time.fixedDeltaTime;
            if (remaining > 0f)
                return;

            if (body && body.healthComponent && body.healthComponent.alive)
                SetTeam(body, originalTeam);
            Destroy(this);
        }
    }
}
