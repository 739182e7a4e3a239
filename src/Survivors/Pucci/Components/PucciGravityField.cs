/*
 * On the server, applies C-Moon's gravity field to enemies around a body for a fixed time. Begin
 * attaches the component or refreshes its clock. FixedUpdate then counts the clock down and
 * removes the component when it runs out. On every physics step it drags airborne enemies toward
 * the ground. Once a second it slows and damages them and broadcasts a pulse effect.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Pucci.Components
{
    // C-Moon's gravity. For eight seconds, enemies nearby are hauled down if airborne, slowed, and
    // damaged once a second. Stays with the body. Refreshing resets the duration.
    public class PucciGravityField : MonoBehaviour
    {
        CharacterBody body;
        float remaining;
        float tick;

        public static void Begin(CharacterBody body)
        {
            // Reusing an existing component means a recast only resets remaining. The tick clock
            // carries on, so damage keeps its one-second rhythm.
            var field = body.GetComponent<PucciGravityField>()
                ?? body.gameObject.AddComponent<PucciGravityField>();
            field.body = body;
            field.remaining = PucciStaticValues.gravityDuration;
        }

        void FixedUpdate()
        {
            // Clients keep the component but never advance it. Only the server moves, slows and
            // damages enemies.
            if (!NetworkServer.active || !body) return;
            remaining -= Time.fixedDeltaTime;
            if (remaining <= 0f)
            {
                Destroy(this);
                return;
            }
            tick -= Time.fixedDeltaTime;
            // tick starts at 0, so the first step after Begin on a fresh component already deals
            // damage, then every 1 s after that.
            bool damageTick = tick <= 0f;
            if (damageTick) tick = 1f;
            foreach (var enemy in PucciPowers.EnemiesWithin(body, PucciStaticValues.gravityRadius))
            {
                // Enemies with a CharacterMotor never fall through to the rigidbody branch.
                // Enemies with neither are still slowed and damaged.
                if (enemy.characterMotor)
                {
                    // Airborne victims are hauled down. Grounded ones are only slowed, or the field
                    // would pin them to whatever surface they stood on.
                    if (!enemy.characterMotor.isGrounded)
                        enemy.characterMotor.velocity = new Vector3(
                            enemy.characterMotor.velocity.x * 0.5f, -PucciStaticValues.gravityPull,
                            enemy.characterMotor.velocity.z * 0.5f);
                }
                else if (enemy.rigidbody) enemy.rigidbody.velocity = new Vector3(
                    enemy.rigidbody.velocity.x * 0.5f, -PucciStaticValues.gravityPull,
                    enemy.rigidbody.velocity.z * 0.5f);
                if (damageTick)
                {
                    // The 1.1 s slow slightly outlasts the 1 s tick, so it stays on without a gap
                    // while the enemy remains inside.
                    enemy.AddTimedBuff(RoR2Content.Buffs.Slow80, 1.1f);
                    // Damage is the coefficient times the caster's current damage stat, at proc
                    // coefficient 0.5. With a coefficient of 2 and 12 base damage, each tick deals
                    // 24 before a crit.
                    enemy.healthComponent.TakeDamage(new DamageInfo
                    {
                        attacker = body.gameObject,
                        inflictor = body.gameObject,
                        damage = PucciStaticValues.gravityDamageCoefficientPerSecond * body.damage,
                        crit = body.RollCrit(),
                        position = enemy.corePosition,
                        force = Vector3.down * 800f,
                        procCoefficient = 0.5f,
                        damageType = DamageTypeCombo.GenericSpecial,
                    });
                }
            }
            // The pulse is visible to everyone nearby.
            if (damageTick && PucciFX.cMoonPulse) EffectManager.SpawnEffect(
                PucciFX.cMoonPulse, new EffectData
                {
                    origin = body.footPosition,
                    scale = PucciStaticValues.gravityRadius,
                }, true);
        }
    }
}
