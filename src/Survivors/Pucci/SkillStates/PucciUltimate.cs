/*
 * Runs Pucci's ultimate, which roots him for baseDuration with invincibility and branches on the
 * evolution stage. Every stage pays Stand cost and plays the Stand's ultimate animation on entry.
 * Stage 2 and above also starts the universe reset on every peer as soon as it enters. At
 * firePercentTime the stage's effect is released once. Stage 1 starts the gravity visual on every
 * peer, and the server applies hallucination debuffs at stage 0, the gravity field at stage 1, or
 * the evolution reset at stage 2 and above.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using JJBAMod.Modules.Stands;
using RoR2;
using EntityStates;
using JJBAMod.Survivors.Pucci.Components;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    /// <summary>Ultimate — changes per evolution stage.</summary>
    public class PucciUltimate : BaseSkillState
    {
        /// <summary>
        /// The release point is 0.45 × 1.1 = 0.495s into the move.
        /// </summary>
        public static float baseDuration = 1.1f;
        public static float firePercentTime = 0.45f;

        private int stage;
        private bool fired;

        public override void OnEnter()
        {
            base.OnEnter();

            PucciEvolution evolution = GetComponent<PucciEvolution>();
            stage = evolution ? evolution.Stage : 0;

            StandUser stand = GetComponent<StandUser>();
            if (stand)
            {
                stand.UseStand(PucciStaticValues.ultimateStandCost);
                stand.BeginAction(GetAimRay().direction, 1.5f, baseDuration);
                stand.PlayStandAnimation("Ultimate");
            }

            PlayAnimation("FullBody, Override", "Ultimate", "ShootGun.playbackRate", baseDuration);
            Util.PlaySound(PucciSounds.ultimate[stage], gameObject);

            if (stage >= 2)
            {
                PucciWhiteFlash.Show(0.6f, 0.8f);
                Util.PlaySound(PucciSounds.universeReset, gameObject);
                // Every peer calls this and passes whether it is the server.
                PucciUniverseReset.Begin(NetworkServer.active);
            }

            // Invincibility lasts the whole move, so nothing can land during the root.
            if (NetworkServer.active)
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, baseDuration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // He holds still for the whole move.
            if (isAuthority && characterMotor)
                characterMotor.velocity = Vector3.zero;

            // The effect lands at the release point of the move.
            if (!fired && fixedAge >= baseDuration * firePercentTime)
            {
                fired = true;
                // Every peer starts the visual at the release point; only the server creates the
                // actual field.
                if (stage == 1)
                    PucciGravityVisual.Begin(characterBody, PucciStaticValues.gravityDuration);
                if (NetworkServer.active)
                    Fire();
            }

            if (isAuthority && fixedAge >= baseDuration)
                outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            // Clear the full-body layer.
            this.PlayAnimation("FullBody, Override", "BufferEmpty");
            base.OnExit();
        }

        /// <summary>
        /// Called only on the server, once per use.
        /// </summary>
        private void Fire()
        {
            switch (stage)
            {
                case 0:
                    // Hallucination — nearby enemies are slowed and crippled while he cloaks.
                    foreach (CharacterBody body in EnemiesWithin(PucciStaticValues.hallucinationRadius))
                    {
                        body.AddTimedBuff(RoR2Content.Buffs.Slow80, PucciStaticValues.hallucinationDuration);
                        body.AddTimedBuff(RoR2Content.Buffs.Cripple, PucciStaticValues.hallucinationDuration);
                    }
                    characterBody.AddTimedBuff(RoR2Content.Buffs.Cloak, PucciStaticValues.hallucinationDuration);
                    characterBody.AddTimedBuff(RoR2Content.Buffs.CloakSpeed, PucciStaticValues.hallucinationDuration);
                    Effect(PucciAssets.hallucinationEffect, PucciStaticValues.hallucinationRadius);
                    break;

                case 1:
                    PucciGravityField.Begin(characterBody);
                    Effect(PucciFX.cMoonBurst, PucciStaticValues.gravityRadius, characterBody.footPosition);
                    break;

                default:
                {
                    PucciEvolution evolution = GetComponent<PucciEvolution>();
                    if (evolution)
                        evolution.ServerUseReset();
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing for a null effect. The origin defaults to the body's core, and the effect
        /// is spawned with transmit true.
        /// </summary>
        private void Effect(GameObject effect, float scale, Vector3? origin = null)
        {
            if (effect)
                EffectManager.SpawnEffect(effect, new EffectData
                {
                    origin = origin ?? characterBody.corePosition,
                    scale = scale
                }, true);
        }

        /// <summary>
        /// Uses the same squared-distance test as the cutscene: dead bodies, bodies without a team
        /// component and allies are excluded.
        /// </summary>
        private List<CharacterBody> EnemiesWithin(float radius)
        {
            List<CharacterBody> found = new List<CharacterBody>();
            TeamIndex team = GetTeam();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                if (body && body.healthComponent && body.healthComponent.alive
                    && body.teamComponent && body.teamComponent.teamIndex != team
                    && (body.corePosition - characterBody.corePosition).sqrMagnitude <= radius * radius)
                    found.Add(body);
            return found;
        }

        /// <summary>
        /// Only Death-priority states can interrupt the ultimate.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
