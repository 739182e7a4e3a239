using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Pucci.Components
{
    // Accelerate: up to three stacks that speed the caster up, drain the stand gauge every second per
    // stack, and slow nearby enemies. Ends when the stand runs dry or breaks, or outside Made in Heaven.
    public class PucciAcceleration : MonoBehaviour
    {
        CharacterBody body;
        StandUser standUser;
        ParticleSystem aura;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            standUser = GetComponent<StandUser>();
        }

        /// <summary>
        /// Read from the buff count, which is synced, so clients see the same level as the server.
        /// Zero without a body.
        /// </summary>
        public int Level => body ? body.GetBuffCount(PucciAssets.accelerationBuff) : 0;

        void Update()
        {
            int level = Level;
            // The aura is made on the first frame with stacks and then kept. At level 0 its rate
            // drops to zero rather than it being destroyed.
            if (!aura && level > 0) aura = MakeAura();
            if (!aura) return;
            var emission = aura.emission;
            // 14 motes per second per stack, so 42 at three stacks.
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(14f * level);
            if (body) aura.transform.position = body.footPosition;
        }

        ParticleSystem MakeAura()
        {
            var holder = new GameObject("PucciAccelerationAura");
            holder.transform.SetParent(transform, false);
            var dust = FX.Particles(holder, "Motes", FX.Spark, FX.Facing.Local);
            var main = dust.main;
            main.loop = true;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            FX.Life(dust, 0.35f, 0.6f, 0.05f, 0.1f, 3f, 6f);
            FX.Circle(dust, 0.9f, 0.3f);
            var shape = dust.shape;
            shape.rotation = new Vector3(-90f, 0f, 0f);
            shape.randomDirectionAmount = 0f;
            shape.arc = 360f;
            // Drift upwards, as though the world around the fight is lifting off
            var velocity = dust.velocityOverLifetime;
            velocity.enabled = true;
            velocity.space = ParticleSystemSimulationSpace.World;
            velocity.x = 0f;
            velocity.y = 4f;
            velocity.z = 0f;
            FX.Colors(dust, Color.white, new Color(0.78f, 0.88f, 1f, 0f), 0.05f);
            dust.Play();
            return dust;
        }

        // Server only; the level is clamped to three stacks.
        public static void ServerSetLevel(CharacterBody body, int level)
        {
            body.SetBuffCount(PucciAssets.accelerationBuff.buffIndex, Mathf.Clamp(level, 0, PucciStaticValues.accelerationMaxLevel));
        }

        float tickTimer;

        void FixedUpdate()
        {
            if (!NetworkServer.active) return;
            int level = Level;
            if (level <= 0) return;
            var evolution = GetComponent<PucciEvolution>();
            // Cost for this physics step. With a 0.02 s step at three stacks, that is 0.06 times
            // the per-level drain.
            float cost = PucciStaticValues.accelerationDrainPerLevel * level * Time.fixedDeltaTime;
            // Short or empty stand ends the field. Leaving Made in Heaven ends it too.
            if (!standUser || standUser.IsBroken || standUser.Gauge <= cost
                || (evolution && evolution.Stage < PucciEvolution.MaxStage))
            {
                // A gauge no larger than one step's cost ends the field here instead of spending
                // it to zero.
                ServerSetLevel(body, 0);
                return;
            }
            standUser.Spend(cost);
            // Renewed on every step while the field runs.
            standUser.HoldRegen(0.25f);

            // Nearby enemies are slowed twice a second, harder at higher stacks.
            tickTimer -= Time.fixedDeltaTime;
            // tickTimer starts at zero, so the first slow lands on the first active step. The 1 s
            // slow, renewed every 0.5 s, leaves no gap.
            if (tickTimer > 0f) return;
            tickTimer = 0.5f;
            // One stack gives Slow50, two give Slow60, and the maximum gives Slow80.
            var slow = level >= PucciStaticValues.accelerationMaxLevel ? RoR2Content.Buffs.Slow80 : level == 2 ? RoR2Content.Buffs.Slow60
                : RoR2Content.Buffs.Slow50;
            foreach (var enemy in PucciPowers.EnemiesWithin(body, PucciStaticValues.accelerationRadius))
                enemy.AddTimedBuff(slow, 1f);
        }
    }
}
