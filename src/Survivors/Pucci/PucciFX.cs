/*
 * Builds Pucci's particle effect prefabs in code and registers each with the game's effect catalog
 * through Modules.Content, keeping the prefab in a public static field for skills to spawn. Each
 * builder creates an effect with FX.NewEffect, adds several named particle systems set up by the
 * FX helpers, and tints them with the stand palettes declared near the end. Most builders also add
 * a light. The streak effect instead carries a Streak component that draws a fading line between
 * the start and origin of the EffectData it was spawned with. DecorateRock stands apart: it adds a
 * trail and glow to a projectile ghost passed in and registers nothing.
 */
using JJBAMod.Modules;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Pucci
{
    // Pucci's three stands each get their own palette: Whitesnake pale green,
    // C-Moon radioactive green, Made in Heaven cold silver-blue.
    public static class PucciFX
    {
        /// <summary>
        /// Null until Init has run; afterwards each field holds the exact prefab object given to
        /// CreateAndAddEffectDef, because Register returns its argument unchanged.
        /// </summary>
        public static GameObject hallucination;
        public static GameObject heavenFlash;
        public static GameObject heavenStreak;
        public static GameObject cMoonBurst;
        public static GameObject cMoonPulse;
        public static GameObject cMoonInversion;
        public static GameObject cMoonRockImpact;

        /// <summary>
        /// Must run before any skill reads the fields above. The palette fields further down have
        /// static readonly initializers, so they are already set by the time this method and the
        /// builders it calls read them.
        /// </summary>
        public static void Init()
        {
            hallucination = Register(Hallucination());
            heavenFlash = Register(HeavenFlash());
            heavenStreak = Register(HeavenStreak());
            cMoonBurst = Register(CMoonBurst());
            cMoonPulse = Register(CMoonPulse());
            cMoonInversion = Register(CMoonInversion());
            cMoonRockImpact = Register(CMoonRockImpact());
        }

        private static GameObject Register(GameObject effect)
        {
            Modules.Content.CreateAndAddEffectDef(effect);
            return effect;
        }

        /// <summary>
        /// Keeps a colour's RGB and replaces only its alpha. For example, A(cMoonGreen, 0f) gives
        /// (0.35, 1, 0.3, 0), so a gradient can fade a stand's colour out without shifting its hue.
        /// </summary>
        private static Color A(Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

        // --- Whitesnake: pale mist rising around the target, a flat ring
        // spreading out, and drips falling under gravity.
        private static GameObject Hallucination()
        {
            var effect = FX.NewEffect("PucciHallucinationEffect", 3f);

            var mist = FX.Particles(effect, "Mist", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(mist, 36);
            FX.Life(mist, 1.4f, 2.4f, 0.35f, 0.65f, 0.15f, 0.45f);
            FX.Sphere(mist, 0.55f, 1f);
            FX.Colors(mist, A(whiteSnakePale, 0.45f), A(whiteSnakeGreen, 0.15f), 0.15f);
            FX.Grow(mist, 0.6f, 1.4f);
            FX.Drag(mist, 0.04f);

            // Facing.Up rather than Facing.Camera is what keeps this ring flat on the ground
            // instead of turning toward the viewer like the mist.
            var disc = FX.Particles(effect, "Ring", FX.Ring, FX.Facing.Up);
            FX.Burst(disc, 1);
            FX.Life(disc, 0.9f, 0.9f, 2.3f, 2.3f, 0f, 0f);
            FX.Colors(disc, A(Color.white, 0.8f), A(whiteSnakeGreen, 0f), 0.02f);
            FX.Blast(disc, 0.1f, 1f);

            var drips = FX.Particles(effect, "Drips", FX.Spark, FX.Facing.Random);
            FX.Burst(drips, 70);
            FX.Life(drips, 0.8f, 1.7f, 0.025f, 0.05f, 0f, 0.05f);
            FX.Sphere(drips, 0.9f, 1f);
            // The drips are the only system in this effect given FX.Gravity, which is what makes
            // them fall away from the mist and sparkles.
            FX.Gravity(drips, 0.5f);
            FX.Colors(drips, A(Color.white, 0.9f), A(whiteSnakeGreen, 0.3f), 0.05f);

            var sparkles = FX.Particles(effect, "Sparkles", FX.Spark, FX.Facing.Camera);
            FX.Burst(sparkles, 40);
            FX.Life(sparkles, 0.5f, 1.2f, 0.02f, 0.05f, 0.1f, 0.4f);
            FX.Sphere(sparkles, 1f, 1f);
            FX.Colors(sparkles, Color.white, A(whiteSnakePale, 0f), 0.05f);

            // The light uses whiteSnakeGreen, the same colour the mist and drips fade toward.
            FX.AddLight(effect, whiteSnakeGreen, 18f, 3f, 1.2f);
            return effect;
        }

        // --- Made in Heaven: a white flash and ring with sparks scattering
        // outward, fading to silver-blue.
        private static GameObject HeavenFlash()
        {
            var effect = FX.NewEffect("PucciHeavenFlash", 1.2f);

            var flash = FX.Particles(effect, "Flash", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(flash, 1);
            FX.Life(flash, 0.3f, 0.3f, 3.2f, 3.2f, 0f, 0f);
            FX.Colors(flash, Color.white, A(heavenBlue, 0f), 0.001f);
            FX.Grow(flash, 0.5f, 1.4f);

            var ring = FX.Particles(effect, "Ring", FX.Ring, FX.Facing.Camera);
            FX.Burst(ring, 1);
            FX.Life(ring, 0.4f, 0.4f, 3.5f, 3.5f, 0f, 0f);
            FX.Colors(ring, Color.white, A(heavenBlue, 0f), 0.001f);
            FX.Blast(ring, 0.15f, 1f);

            // Of all the systems in this file, these sparks get the largest last pair in Life (6
            // to 15) and the strongest Drag (0.12).
            var sparks = FX.Particles(effect, "Sparks", FX.Spark, FX.Facing.Random);
            FX.Burst(sparks, 32);
            FX.Life(sparks, 0.2f, 0.5f, 0.04f, 0.08f, 6f, 15f);
            FX.Sphere(sparks, 0.3f, 1f);
            FX.Drag(sparks, 0.12f);
            FX.Colors(sparks, Color.white, A(heavenBlue, 0.5f), 0.001f);

            var motes = FX.Particles(effect, "Motes", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(motes, 14);
            FX.Life(motes, 0.5f, 1f, 0.2f, 0.45f, 0.3f, 1.2f);
            FX.Sphere(motes, 0.6f, 1f);
            FX.Colors(motes, A(Color.white, 0.6f), A(heavenBlue, 0f), 0.05f);

            // Unlike the particles, which end in heavenBlue, the light stays pure white.
            FX.AddLight(effect, Color.white, 10f, 5f, 0.35f);
            return effect;
        }

        // --- A bright segment between two points, with motes shed along it.
        private static GameObject HeavenStreak()
        {
            var effect = FX.NewEffect("PucciHeavenStreak", 1f);
            // With applyScale off, the EffectData scale does not resize this object; the streak's
            // length comes only from its two endpoints.
            effect.GetComponent<EffectComponent>().applyScale = false;
            // Pooling is off for this prefab. Even so, Streak's OnEnable resets all of its state,
            // so a reused instance would also start over.
            effect.GetComponent<VFXAttributes>().DoNotPool = true;
            effect.AddComponent<Streak>();
            return effect;
        }

        // --- C-Moon: a ring closing in, then one blasting out ---
        private static GameObject CMoonBurst()
        {
            var effect = FX.NewEffect("PucciCMoonBurst", 2.5f);

            var rings = FX.Particles(effect, "RingIn", FX.Ring, FX.Facing.Up);
            FX.Burst(rings, 1);
            FX.Life(rings, 0.55f, 0.55f, 2.2f, 2.2f, 0f, 0f);
            FX.Colors(rings, A(cMoonGreen, 0.9f), A(cMoonGreen, 0.4f), 0.05f);
            FX.Grow(rings, 1f, 0.05f);

            var ringOut = FX.Particles(effect, "RingOut", FX.Ring, FX.Facing.Up);
            // In this effect only RingOut and Flash pass a third Burst argument (0.5f); RingIn
            // passes none.
            FX.Burst(ringOut, 1, 0.5f);
            FX.Life(ringOut, 0.8f, 0.8f, 2.2f, 2.2f, 0f, 0f);
            FX.Colors(ringOut, A(Color.white, 0.9f), A(cMoonDeep, 0f), 0.001f);
            FX.Blast(ringOut, 0.05f, 1f);

            var dust = FX.Particles(effect, "Dust", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(dust, 50);
            // The dust in both C-Moon effects is the only place in this file where the last pair
            // given to Life is negative.
            FX.Life(dust, 0.9f, 1.3f, 0.06f, 0.12f, -0.9f, -0.6f);
            FX.Circle(dust, 1f, 0.2f);
            FX.Colors(dust, A(new Color(0.55f, 0.75f, 0.5f), 0.55f), A(cMoonDeep, 0f), 0.1f);

            var rain = FX.Particles(effect, "Rain", FX.Spark, FX.Facing.Random);
            FX.Burst(rain, 60);
            FX.Life(rain, 0.35f, 0.6f, 0.012f, 0.025f, 0f, 0f);
            FX.Circle(rain, 1f, 1f);
            // The rain starts 0.6 above the effect's origin, and the velocity module below gives
            // it a constant downward 1.6. Because that module uses Local space, "down" is the
            // effect's own down axis, so a tilted effect rains along its tilt.
            rain.transform.localPosition = new Vector3(0f, 0.6f, 0f);
            // velocityOverLifetime returns a module struct whose setters write straight into the
            // particle system, so the copy needs no assigning back.
            var gravity = rain.velocityOverLifetime;
            gravity.enabled = true;
            gravity.space = ParticleSystemSimulationSpace.Local;
            gravity.x = 0f;
            gravity.y = -1.6f;
            gravity.z = 0f;
            FX.Colors(rain, A(cMoonGreen, 1f), A(Color.white, 0.4f), 0.05f);

            var flash = FX.Particles(effect, "Flash", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(flash, 1, 0.5f);
            FX.Life(flash, 0.4f, 0.4f, 0.6f, 0.6f, 0f, 0f);
            FX.Colors(flash, A(Color.white, 0.8f), A(cMoonGreen, 0f), 0.001f);
            FX.Grow(flash, 0.4f, 1.2f);

            // This is the widest light range among the registered effects (30).
            FX.AddLight(effect, cMoonGreen, 30f, 4f, 1.5f);
            return effect;
        }

        // --- a smaller pulse ---
        private static GameObject CMoonPulse()
        {
            // Reuses CMoonBurst's in-ring, rain and dust at smaller counts, with no outward ring,
            // flash or light.
            var effect = FX.NewEffect("PucciCMoonPulse", 1.2f);

            var rings = FX.Particles(effect, "RingIn", FX.Ring, FX.Facing.Up);
            FX.Burst(rings, 1);
            FX.Life(rings, 0.7f, 0.7f, 2.1f, 2.1f, 0f, 0f);
            FX.Colors(rings, A(cMoonGreen, 0.7f), A(cMoonDeep, 0.2f), 0.1f);
            FX.Grow(rings, 1f, 0.1f);

            var rain = FX.Particles(effect, "Rain", FX.Spark, FX.Facing.Random);
            FX.Burst(rain, 45);
            FX.Life(rain, 0.3f, 0.45f, 0.01f, 0.02f, 0f, 0f);
            FX.Circle(rain, 1f, 1f);
            rain.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            // This is the same constant local downward velocity as CMoonBurst's rain, duplicated
            // rather than shared, so both blocks must be changed together to keep the two effects
            // alike.
            var gravity = rain.velocityOverLifetime;
            gravity.enabled = true;
            gravity.space = ParticleSystemSimulationSpace.Local;
            gravity.x = 0f;
            gravity.y = -1.6f;
            gravity.z = 0f;
            FX.Colors(rain, A(cMoonGreen, 0.9f), A(Color.white, 0.3f), 0.05f);

            var dust = FX.Particles(effect, "Dust", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(dust, 24);
            FX.Life(dust, 0.6f, 0.9f, 0.05f, 0.09f, -0.9f, -0.5f);
            FX.Circle(dust, 1f, 0.15f);
            FX.Colors(dust, A(cMoonGreen, 0.35f), A(cMoonDeep, 0f), 0.1f);

            return effect;
        }

        // --- C-Moon inversion: an imploding ring, a flash and a burst outward ---
        private static GameObject CMoonInversion()
        {
            // Implode is the only system here without the 0.2f Burst argument, and its life is the
            // shortest in the effect (0.22).
            var effect = FX.NewEffect("PucciCMoonInversion", 1.8f);

            var implode = FX.Particles(effect, "Implode", FX.Ring, FX.Facing.Camera);
            FX.Burst(implode, 1);
            FX.Life(implode, 0.22f, 0.22f, 3f, 3f, 0f, 0f);
            FX.Colors(implode, A(cMoonGreen, 0.9f), A(Color.white, 1f), 0.05f);
            FX.Grow(implode, 1f, 0.05f);

            var flash = FX.Particles(effect, "Flash", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(flash, 1, 0.2f);
            FX.Life(flash, 0.35f, 0.35f, 2.4f, 2.4f, 0f, 0f);
            FX.Colors(flash, Color.white, A(cMoonGreen, 0f), 0.001f);
            FX.Grow(flash, 0.3f, 1.3f);

            var sparks = FX.Particles(effect, "Sparks", FX.Spark, FX.Facing.Random);
            FX.Burst(sparks, 50, 0.2f);
            FX.Life(sparks, 0.25f, 0.55f, 0.03f, 0.06f, 3f, 6f);
            FX.Sphere(sparks, 0.1f, 1f);
            FX.Drag(sparks, 0.08f);
            FX.Colors(sparks, Color.white, A(cMoonGreen, 0.6f), 0.001f);

            var inside = FX.Particles(effect, "Inside", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(inside, 22, 0.2f);
            FX.Life(inside, 0.5f, 0.9f, 0.06f, 0.13f, 1.5f, 3f);
            FX.Sphere(inside, 0.1f, 1f);
            // These inner particles have fixed dark red colours rather than palette values, so
            // editing the palette does not change them.
            FX.Gravity(inside, 1.2f);
            FX.Colors(inside, new Color(0.7f, 0.06f, 0.12f, 0.95f), new Color(0.25f, 0.02f, 0.05f, 0.6f), 0.001f);

            var ring = FX.Particles(effect, "Ring", FX.Ring, FX.Facing.Camera);
            FX.Burst(ring, 1, 0.2f);
            FX.Life(ring, 0.45f, 0.45f, 3f, 3f, 0f, 0f);
            FX.Colors(ring, A(cMoonGreen, 0.9f), A(cMoonDeep, 0f), 0.001f);
            FX.Blast(ring, 0.1f, 1f);

            FX.AddLight(effect, cMoonGreen, 12f, 5f, 0.6f);
            return effect;
        }

        // --- a rock hitting the ground ---
        private static GameObject CMoonRockImpact()
        {
            // This is the only builder that passes a sound event name to NewEffect.
            var effect = FX.NewEffect("PucciCMoonRockImpact", 2f, "Play_engi_M2_explo");

            var ring = FX.Particles(effect, "Ring", FX.Ring, FX.Facing.Up);
            FX.Burst(ring, 1);
            FX.Life(ring, 0.5f, 0.5f, 2.4f, 2.4f, 0f, 0f);
            FX.Colors(ring, A(Color.white, 0.9f), A(cMoonGreen, 0f), 0.001f);
            FX.Blast(ring, 0.1f, 1f);

            var dust = FX.Particles(effect, "Dust", FX.SoftDot, FX.Facing.Camera);
            FX.Burst(dust, 28);
            FX.Life(dust, 0.8f, 1.4f, 0.25f, 0.5f, 0.4f, 1.1f);
            FX.Sphere(dust, 0.25f, 1f);
            FX.Drag(dust, 0.06f);
            // The dust and chips use fixed grey tones; only the ring, the glow sparks and the
            // light carry cMoonGreen.
            FX.Colors(dust, new Color(0.5f, 0.47f, 0.4f, 0.7f), new Color(0.3f, 0.3f, 0.27f, 0f), 0.02f);
            FX.Grow(dust, 0.6f, 1.3f);

            var chips = FX.Particles(effect, "Chips", FX.Spark, FX.Facing.Random);
            FX.Burst(chips, 30);
            FX.Life(chips, 0.5f, 0.9f, 0.03f, 0.06f, 1.5f, 3f);
            FX.Sphere(chips, 0.2f, 1f);
            // A gravity of 2 is the strongest in this file, pulling the chips down harder than the
            // inversion's inner particles (1.2) or the drips (0.5).
            FX.Gravity(chips, 2f);
            FX.Colors(chips, new Color(0.35f, 0.32f, 0.3f, 1f), new Color(0.2f, 0.2f, 0.2f, 0.8f), 0.001f);

            var glow = FX.Particles(effect, "Glow", FX.Spark, FX.Facing.Random);
            FX.Burst(glow, 36);
            FX.Life(glow, 0.3f, 0.6f, 0.02f, 0.04f, 2f, 4f);
            FX.Sphere(glow, 0.2f, 1f);
            FX.Drag(glow, 0.1f);
            FX.Colors(glow, Color.white, A(cMoonGreen, 0.6f), 0.001f);

            FX.AddLight(effect, cMoonGreen, 14f, 4f, 0.5f);
            return effect;
        }

        // --- the trail and glow on the falling rock's ghost ---
        public static void DecorateRock(GameObject ghost)
        {
            // This is called with a projectile ghost rather than an effect. The particle system
            // and light are added as children of that ghost, so they are destroyed along with it.
            var trail = FX.Particles(ghost, "Trail", FX.SoftDot, FX.Facing.Camera);
            // main and emission are module structs that write through to the system, like
            // velocityOverLifetime above.
            var main = trail.main;
            // Looping keeps the trail emitting for as long as the ghost exists instead of stopping
            // after one cycle.
            main.loop = true;
            // World space leaves each particle where it was emitted while the ghost moves on,
            // which is what draws the trail.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            // Local scaling uses only this system's own transform scale and ignores any scale on
            // the ghost above it.
            main.scalingMode = ParticleSystemScalingMode.Local;
            FX.Life(trail, 0.3f, 0.5f, 0.8f, 1.4f, 0f, 0f);
            var emission = trail.emission;
            // Emission is tied to distance at about 3 particles per unit travelled: a rock falling
            // 10 units sheds about 30, and a motionless ghost sheds none from this rate.
            emission.rateOverDistance = 3f;
            FX.Colors(trail, A(cMoonGreen, 0.5f), A(cMoonDeep, 0f), 0.02f);
            FX.Grow(trail, 1f, 0.3f);

            var lightObject = new GameObject("Glow");
            // Passing false puts the glow at the ghost's local origin, so it moves with the rock.
            lightObject.transform.SetParent(ghost.transform, false);
            var falling = lightObject.AddComponent<Light>();
            falling.type = LightType.Point;
            falling.color = cMoonGreen;
            falling.range = 8f;
            falling.intensity = 3f;
            falling.shadows = LightShadows.None;
        }

        /// <summary>
        /// whiteSnakePale and whiteSnakeGreen feed Hallucination; cMoonGreen and cMoonDeep feed the
        /// C-Moon effects and DecorateRock; heavenBlue feeds HeavenFlash and Streak.
        /// </summary>
        public static readonly Color whiteSnakePale = new Color(0.86f, 1f, 0.88f);
        public static readonly Color whiteSnakeGreen = new Color(0.5f, 0.92f, 0.58f);
        public static readonly Color cMoonGreen = new Color(0.35f, 1f, 0.3f);
        public static readonly Color cMoonDeep = new Color(0.06f, 0.45f, 0.12f);
        public static readonly Color heavenWhite = Color.white;
        public static readonly Color heavenBlue = new Color(0.78f, 0.88f, 1f);

        // One tint per stand.
        public static readonly Color[] standColors =
        {
            new Color(0.75f, 1f, 0.78f),   // whitesnake
            new Color(0.4f, 1f, 0.35f),    // c-moon
            new Color(0.95f, 0.97f, 1f)    // made in heaven
        };

        // The streak between the effect's start and origin. This is not a
        // particle burst -- it is one line that fades -- with motes scattered
        // along it.
        public class Streak : MonoBehaviour
        {
            /// <summary>
            /// The number of seconds over which Apply's t runs from 0 to 1. After that, Update
            /// keeps applying t = 1, leaving the line thin and fully transparent.
            /// </summary>
            private const float life = 0.55f;

            /// <summary>
            /// The line and motes are created once in Awake and reused by every OnEnable call.
            /// </summary>
            private LineRenderer line;
            private ParticleSystem motes;
            /// <summary>
            /// Seconds since the last OnEnable; reset there and advanced in Update.
            /// </summary>
            private float age;

            private void Awake()
            {
                line = gameObject.AddComponent<LineRenderer>();
                line.sharedMaterial = FX.Material(FX.Streak, Color.white, 3100);
                line.textureMode = LineTextureMode.Stretch;
                // View alignment turns the flat strip toward the camera, so it stays visible from
                // any angle.
                line.alignment = LineAlignment.View;
                // Position 0 receives the EffectData start and position 1 receives the origin.
                line.positionCount = 2;
                // World space lets SetPosition take the EffectData points as they are, wherever
                // this object itself sits.
                line.useWorldSpace = true;
                line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                line.receiveShadows = false;
                line.numCapVertices = 0;

                motes = FX.Particles(gameObject, "Motes", FX.Spark, FX.Facing.Camera);
                var main = motes.main;
                // Not played on awake; OnEnable clears and plays the system itself before placing
                // motes by hand.
                main.playOnAwake = false;
                // World simulation keeps each emitted mote at the world point along the line where
                // it was placed.
                main.simulationSpace = ParticleSystemSimulationSpace.World;
                FX.Life(motes, 0.3f, 0.8f, 0.05f, 0.14f, 0f, 0f);
                FX.Colors(motes, Color.white, A(heavenBlue, 0f), 0.001f);
            }

            private void OnEnable()
            {
                age = 0f;

                // The Unity bool test on effect treats a missing component as false. Without the
                // component or its effectData, both ends fall back to this object's position,
                // giving a zero-length line with the minimum of 4 motes.
                var effect = GetComponent<EffectComponent>();
                var data = effect ? effect.effectData : null;

                var at = data != null ? data.origin : transform.position;
                var from = data != null ? data.start : at;

                line.SetPosition(0, from);
                line.SetPosition(1, at);
                // Resets the width and colour, so a re-enabled instance does not show the faded
                // look from its previous run.
                Apply(0f);

                // Clearing removes motes from an earlier call, such as the first OnEnable, before
                // Start runs it again.
                motes.Clear();
                motes.Play();

                var emitParams = new ParticleSystem.EmitParams();
                // This gives about 2.5 motes per unit of length, clamped to 4 to 80. A 10-unit
                // streak gets 25, a 1-unit streak gets 4, and a 40-unit streak gets 80.
                var count = Mathf.Clamp(Mathf.RoundToInt(Vector3.Distance(from, at) * 2.5f), 4, 80);
                for (var i = 0; i < count; i++)
                {
                    // Each mote lands at a random point along the segment, jittered within 0.6
                    // units and drifting in a random direction at up to 1.2.
                    emitParams.position = Vector3.Lerp(from, at, Random.value) + Random.insideUnitSphere * 0.6f;
                    emitParams.velocity = Random.insideUnitSphere * 1.2f;
                    motes.Emit(emitParams, 1);
                }
            }

            /// <summary>
            /// Unity calls OnEnable during instantiation, before the caller can set the
            /// EffectComponent's data; repeating it in Start picks up endpoints assigned after
            /// creation.
            /// </summary>
            private void Start() => OnEnable();

            private void Update()
            {
                age += Time.deltaTime;
                // For example, at age 0.275 s t is 0.5, and from 0.55 s on it stays at 1.
                Apply(Mathf.Clamp01(age / life));
            }

            // Over its life the line goes from white to silver-blue, fading
            // and thinning as it goes.
            private void Apply(float t)
            {
                // At t = 0.5 the width is 0.95, the colour is halfway to heavenBlue and the alpha
                // is 1 − 0.25 = 0.75. At t = 1 the width is 0.1 and the alpha is 0.
                var width = Mathf.Lerp(1.8f, 0.1f, t);
                line.startWidth = width;
                line.endWidth = width;

                var color = Color.Lerp(Color.white, heavenBlue, t);
                color.a = 1f - (t * t);
                line.startColor = color;
                line.endColor = color;
            }
        }
    }
}
