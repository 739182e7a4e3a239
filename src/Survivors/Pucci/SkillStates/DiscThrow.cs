/*
 * Secondary attack state that plays the throw animation and fires once, when fixedAge passes
 * throwPercentTime of the attack-speed-scaled duration. On the authority it returns to the main
 * state after the full duration. Only the authority spawns projectiles. The PucciEvolution stage
 * picks between one rock, one disc or a fan of discs, all fired from a point in front of the body
 * toward where the aim ray hits.
 */
using EntityStates;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    // ---------------------------------------------------------------- secondary

    public class DiscThrow : BaseSkillState
    {
        public static float baseDuration = 0.5f;
        public static float throwPercentTime = 0.4f;

        float duration;
        bool thrown;

        public override void OnEnter()
        {
            base.OnEnter();
            // Attack speed shortens the state: at attack speed 2 it lasts 0.25 s and the throw
            // happens at 0.1 s.
            duration = baseDuration / attackSpeedStat;
            StartAimMode(duration + 1f, false);
            PlayAnimation("Gesture, Override", "DiscThrow", "ThrowBomb.playbackRate", duration);
            GetComponent<StandUser>()?.PlayStandAnimation("Throw", 0.05f);
            Util.PlaySound(PucciSounds.discThrow, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!thrown && fixedAge >= duration * throwPercentTime) Throw();
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        void Throw()
        {
            // thrown is set before the authority check, so non-authority clients also stop calling
            // Throw every frame.
            thrown = true;
            if (!isAuthority || !PucciAssets.discProjectilePrefab) return;

            Ray aimRay = GetAimRay();
            Vector3 target = aimRay.GetPoint(100f);
            // Aims at whatever world geometry or precise hurtbox the ray hits within 100 m;
            // otherwise at the point 100 m along the ray.
            if (Util.CharacterRaycast(gameObject, aimRay, out RaycastHit hit, 100f,
                LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore))
                target = hit.point;

            Vector3 flatDir = aimRay.direction;
            flatDir.y = 0f;
            // Aiming straight up or down leaves almost no horizontal direction, so the body's
            // facing is used instead.
            flatDir = flatDir.sqrMagnitude > 0.001f ? flatDir.normalized : characterDirection.forward;
            Vector3 origin = transform.position + Vector3.up * 0.55f + flatDir * 0.8f;
            // The direction is recomputed from the spawn point, so the offset origin still
            // converges on the aimed point.
            Vector3 forward = (target - origin).normalized;

            // stage 1: a single heavy rock
            PucciEvolution evo = GetComponent<PucciEvolution>();
            // Without the rock prefab, stage 1 falls through to the disc path.
            if (evo && evo.Stage == 1 && PucciAssets.rockProjectilePrefab)
            {
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    projectilePrefab = PucciAssets.rockProjectilePrefab,
                    position = origin,
                    rotation = Util.QuaternionSafeLookRotation(forward),
                    owner = gameObject,
                    damage = PucciStaticValues.rockDamageCoefficient * damageStat,
                    force = 1500f,
                    crit = RollCrit(),
                    damageTypeOverride = DamageTypeCombo.GenericSecondary,
                });
                return;
            }

            // stage 2 and up fans out three discs, otherwise one
            int count = evo && evo.Stage >= 2 ? PucciStaticValues.madeInHeavenDiscs : 1;

            for (int i = 0; i < count; i++)
            {
                // The spread runs from -8 to 8 degrees: with three discs, i = 0, 1, 2 gives -8, 0
                // and 8. A single disc skips the Lerp, which avoids dividing by zero.
                float yaw = count > 1 ? Mathf.Lerp(-8f, 8f, i / (count - 1f)) : 0f;
                // Each projectile rolls its own crit.
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    projectilePrefab = PucciAssets.discProjectilePrefab,
                    position = origin,
                    rotation = Util.QuaternionSafeLookRotation(Quaternion.AngleAxis(yaw, Vector3.up) * forward),
                    owner = gameObject,
                    damage = PucciStaticValues.discDamageCoefficient * damageStat,
                    force = 200f,
                    crit = RollCrit(),
                    damageTypeOverride = DamageTypeCombo.GenericSecondary,
                });
            }
        }

        /// <summary>
        /// Skill priority means only Skill-level or higher interrupts can end the throw early.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
