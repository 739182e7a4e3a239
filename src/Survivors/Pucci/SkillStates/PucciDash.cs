/*
 * Runs Pucci's dash skill, which has two modes chosen in OnEnter by evolution stage. Below stage
 * 2, the authority drives a decaying velocity for `duration` seconds while the Stand follows and
 * an OverlapAttack fires each tick. At stage 2 and above, the authority teleports the body along
 * the flattened aim direction, stopping short of walls, and the state ends after 0.1s. In that
 * case each peer plays the flash effects locally and the server slashes everything in a capsule
 * between the start and end points. Direction and endpoints are serialized so other peers can use
 * the authority's values.
 */
using System.Collections.Generic;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    /// <summary>M3 — a body dash. At Stage 2+ it becomes a bound through the distance.</summary>
    public class PucciDash : BaseSkillState
    {
        /// <summary>
        /// DashSpeed lerps from 6.5× to 2.5× move speed over this duration: at fixedAge 0.225 it is
        /// 4.5×. Because Lerp clamps, the speed stays at 2.5× after the duration has passed.
        /// </summary>
        public static float duration = 0.45f;
        public static float initialSpeedCoefficient = 6.5f;
        public static float finalSpeedCoefficient = 2.5f;

        /// <summary>
        /// Computed only on the authority; other peers get it through OnDeserialize.
        /// </summary>
        private Vector3 forwardDirection;
        private bool instant;
        private Vector3 dashStart;
        private Vector3 dashEnd;
        private StandUser standUser;
        private OverlapAttack attack;

        public override void OnEnter()
        {
            base.OnEnter();

            standUser = GetComponent<StandUser>();

            // With no movement input, the dash goes the way the character faces.
            if (isAuthority && inputBank && characterDirection)
                forwardDirection = (inputBank.moveVector == Vector3.zero
                    ? characterDirection.forward : inputBank.moveVector).normalized;

            PucciEvolution evolution = GetComponent<PucciEvolution>();
            // A missing PucciEvolution counts as below stage 2, giving the normal dash.
            instant = evolution && evolution.Stage >= 2;

            if (instant)
            {
                InstantDash();
                return;
            }

            if (characterMotor)
            {
                characterMotor.velocity.y = 0f;
                characterMotor.velocity = forwardDirection * DashSpeed();
            }

            PlayAnimation("FullBody, Override", "Roll", "Roll.playbackRate", duration);
            Util.PlaySound(PucciSounds.dash, gameObject);

            if (standUser)
            {
                standUser.UseStand(PucciStaticValues.dashStandCost);
                standUser.BeginAction(forwardDirection, 2.2f, duration);
                standUser.PlayStandAnimation("Dash");
            }

            // Invincibility covers the first 60% of the dash (0.27s at the default duration).
            if (NetworkServer.active)
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.6f * duration);

            // Built only on the authority and only when the Stand has a hitbox group. The same
            // OverlapAttack instance is fired every FixedUpdate for the rest of the dash.
            if (isAuthority && standUser && standUser.hitBoxGroup)
                attack = new OverlapAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = GetTeam(),
                    damage = PucciStaticValues.dashDamageCoefficient * damageStat,
                    procCoefficient = 1f,
                    hitEffectPrefab = SharedEffects.punchHitImpactEffect,
                    forceVector = forwardDirection * 1200f + Vector3.up * 300f,
                    pushAwayForce = 0f,
                    hitBoxGroup = standUser.hitBoxGroup,
                    isCrit = RollCrit(),
                    damageType = DamageTypeCombo.GenericUtility,
                    impactSound = PucciAssets.standPunchHitSoundEvents[2].index
                };
        }

        /// <summary>
        /// The authority picks the endpoints and moves the body. Sound, stand cost and flash
        /// effects run on whichever peer runs this. Damage is applied only on the server.
        /// </summary>
        private void InstantDash()
        {
            if (isAuthority)
            {
                // The blink stays horizontal: the vertical part of the direction is dropped, then
                // the direction is renormalized.
                if (forwardDirection == Vector3.zero)
                    forwardDirection = characterDirection.forward;
                forwardDirection.y = 0f;
                forwardDirection.Normalize();

                // The blink ends cleanly against anything in the way.
                dashStart = characterBody.footPosition;
                float reach = PucciStaticValues.slashDistance;
                // A 0.5-radius sphere is cast from the body's core. On a hit, the body stops 1
                // unit short: a wall 6 away gives reach 5, and a wall 0.5 away gives 0.
                if (Physics.SphereCast(characterBody.corePosition, 0.5f, forwardDirection,
                        out RaycastHit hit, reach, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                    reach = Mathf.Max(0f, hit.distance - 1f);
                dashEnd = dashStart + forwardDirection * reach;

                // The body lands 0.1 above the computed end point.
                TeleportHelper.TeleportBody(characterBody, dashEnd + Vector3.up * 0.1f, false);

                if (characterDirection)
                    characterDirection.forward = forwardDirection;

                PucciWhiteFlash.Show(0.45f, 0.85f);
            }

            if (standUser)
                standUser.UseStand(PucciStaticValues.dashStandCost);

            Util.PlaySound(PucciSounds.madeInHeavenDash, gameObject);

            // Spawned with transmit false, so every peer running the state shows its own copy at
            // both ends of the blink.
            if (PucciFX.heavenFlash)
            {
                EffectManager.SpawnEffect(PucciFX.heavenFlash, new EffectData
                {
                    origin = dashStart + Vector3.up,
                    scale = 1.6f
                }, false);
                EffectManager.SpawnEffect(PucciFX.heavenFlash, new EffectData
                {
                    origin = dashEnd + Vector3.up,
                    scale = 1.6f
                }, false);
            }

            if (PucciFX.heavenStreak)
            {
                EffectManager.SpawnEffect(PucciFX.heavenStreak, new EffectData
                {
                    origin = dashEnd + Vector3.up,
                    start = dashStart + Vector3.up
                }, false);
            }

            // The server grants a short invincibility window and resolves the damage, using the
            // dash endpoints it holds.
            if (NetworkServer.active)
            {
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.3f);
                Slash();
            }
        }

        private void Slash()
        {
            // One creature can have many hurtboxes in the capsule; this set makes sure each
            // HealthComponent is processed once.
            HashSet<HealthComponent> struck = new HashSet<HealthComponent>();
            TeamIndex team = GetTeam();

            // The capsule runs from start to end, raised 1 unit, with slashRadius. It collects
            // precise entity colliders, including triggers.
            Collider[] hits = Physics.OverlapCapsule(
                dashStart + Vector3.up, dashEnd + Vector3.up, PucciStaticValues.slashRadius,
                LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);

            foreach (Collider col in hits)
            {
                HurtBox box = col.GetComponent<HurtBox>();
                HealthComponent health = box ? box.healthComponent : null;
                // struck.Add runs only after the alive check, so a dead target is never recorded.
                // A false return means the target was already handled.
                if (!health || !health.alive || !struck.Add(health) || !health.body)
                    continue;
                if (!FriendlyFireManager.ShouldDirectHitProceed(health, team))
                    continue;

                // Every stroke is its own hit — each one that lands procs, until the target falls.
                for (int k = 0; k < PucciStaticValues.slashHits && health.alive; k++)
                {
                    DamageInfo info = new DamageInfo
                    {
                        attacker = gameObject,
                        inflictor = gameObject,
                        damage = PucciStaticValues.slashDamageCoefficient * damageStat,
                        crit = RollCrit(),
                        position = health.body.corePosition,
                        procCoefficient = 1f,
                        damageType = DamageTypeCombo.GenericUtility,
                        damageColorIndex = DamageColorIndex.Default
                    };
                    health.TakeDamage(info);
                    if (info.rejected)
                        break;
                    GlobalEventManager.instance.OnHitEnemy(info, health.gameObject);
                    GlobalEventManager.instance.OnHitAll(info, health.gameObject);
                }

                // One impact effect per target, pointing back along the dash.
                EffectManager.SimpleImpactEffect(SharedEffects.punchHitImpactEffect,
                    health.body.corePosition, -forwardDirection, true);
            }
        }

        private float DashSpeed() =>
            moveSpeedStat * Mathf.Lerp(initialSpeedCoefficient, finalSpeedCoefficient, fixedAge / duration);

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The instant mode has already done its work in OnEnter; the state only holds for 0.1s
            // before returning to main.
            if (instant)
            {
                if (isAuthority && fixedAge >= 0.1f)
                    outer.SetNextStateToMain();
                return;
            }

            if (characterDirection)
                characterDirection.forward = forwardDirection;

            // Only the horizontal speed is driven. The current vertical velocity is kept, so
            // gravity still acts during the dash.
            if (isAuthority && characterMotor)
            {
                Vector3 velocity = forwardDirection * DashSpeed();
                velocity.y = characterMotor.velocity.y;
                characterMotor.velocity = velocity;
            }

            if (isAuthority && attack != null)
                attack.Fire(null);

            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        /// <summary>
        /// Runs for both modes and ends whatever Stand action this state started.
        /// </summary>
        public override void OnExit()
        {
            if (standUser)
                standUser.EndAction();
            base.OnExit();
        }

        /// <summary>
        /// The write order here must match the read order in OnDeserialize.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(forwardDirection);
            writer.Write(dashStart);
            writer.Write(dashEnd);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            forwardDirection = reader.ReadVector3();
            dashStart = reader.ReadVector3();
            dashEnd = reader.ReadVector3();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
