/*
 * Assembles effect prefabs in code. NewEffect makes an empty timed prefab, Particles hangs
 * one-shot particle systems under it, and each of the other helpers sets one module of a system
 * (burst, lifetime, shape, colour, size, drag, gravity) or adds a fading light. Textures are drawn
 * from a brightness function of u and v and cached by name, and Material wraps a texture in an
 * additive particle material. A typical effect calls NewEffect, then Particles with a texture,
 * then Burst and the shaping helpers on the returned system.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace JJBAMod.Modules
{
    // Builds effect prefabs out of particle systems, lights and textures drawn in code.
    public static class FX
    {
        /// <summary>
        /// Chooses the render mode in Particles: Up lies flat, Random stretches, Local aligns in
        /// local space, and None and Camera both face the camera.
        /// </summary>
        public enum Facing { None, Camera, Up, Local, Random }

        // An empty effect prefab: spawned through the EffectManager, gone after its duration.
        public static GameObject NewEffect(string name, float duration, string sound = null)
        {
            var effect = Prefabs.NewPrefab(name);
            var component = effect.AddComponent<EffectComponent>();
            // With applyScale set, the scale given when the effect is spawned is applied to the
            // instance, and the Hierarchy scaling below passes it on to the particles.
            component.applyScale = true;
            component.soundName = sound;
            effect.AddComponent<VFXAttributes>();
            // Each spawned instance destroys itself after duration seconds.
            effect.AddComponent<DestroyOnTimer>().duration = duration;
            return effect;
        }

        // A one-shot child particle system drawing the texture; it emits nothing until Burst.
        public static ParticleSystem Particles(GameObject holder, string name, Texture texture, Facing facing)
        {
            var child = new GameObject(name);
            child.transform.SetParent(holder.transform, false);
            var ps = child.AddComponent<ParticleSystem>();
            var main = ps.main;
            main.loop = false;
            // The system plays on awake, but with a zero emission rate nothing appears until Burst
            // adds a burst.
            main.playOnAwake = true;
            main.scalingMode = ParticleSystemScalingMode.Hierarchy;
            var emission = ps.emission;
            emission.rateOverTime = 0f;
            var shape = ps.shape;
            // With the shape off, particles start at the child's centre until Sphere or Circle
            // turns it on.
            shape.enabled = false;

            var renderer = child.GetComponent<ParticleSystemRenderer>();
            // Render queue 3000 is the start of Unity's transparent queue, so the particles draw
            // after opaque geometry.
            renderer.sharedMaterial = Material(texture, Color.white, 3000);
            // Up gives a horizontal billboard lying on the ground; Random stretches particles
            // along their velocity, at twice their length; any other facing gives a camera-facing
            // billboard.
            renderer.renderMode = facing == Facing.Up ? ParticleSystemRenderMode.HorizontalBillboard
                : facing == Facing.Random ? ParticleSystemRenderMode.Stretch : ParticleSystemRenderMode.Billboard;
            renderer.alignment = facing == Facing.Local ? ParticleSystemRenderSpace.Local : ParticleSystemRenderSpace.View;
            if (facing == Facing.Random) renderer.lengthScale = 2f;
            return ps;
        }

        public static void Burst(ParticleSystem ps, int count, float delay = 0f)
        {
            var emission = ps.emission;
            emission.enabled = true;
            // The burst replaces any earlier bursts. The count is narrowed to a short, so it must
            // stay within 32767.
            emission.SetBursts(new[] { new ParticleSystem.Burst(delay, (short)count) });
        }

        public static void Life(ParticleSystem ps, float lifeMin, float lifeMax, float sizeMin, float sizeMax,
            float speedMin = 0f, float speedMax = 0f)
        {
            var main = ps.main;
            // Each value is picked at random between its min and max when a particle is born.
            main.startLifetime = new ParticleSystem.MinMaxCurve(lifeMin, lifeMax);
            main.startSize = new ParticleSystem.MinMaxCurve(sizeMin, sizeMax);
            main.startSpeed = new ParticleSystem.MinMaxCurve(speedMin, speedMax);
        }

        /// <summary>
        /// Thickness is radiusThickness: 0 emits from the surface only, and 1 emits from the whole
        /// volume.
        /// </summary>
        public static void Sphere(ParticleSystem ps, float radius, float thickness) =>
            Shape(ps, ParticleSystemShapeType.Sphere, radius, thickness, Vector3.zero);

        // A flat circle lying on the ground (XZ plane), emitting outwards.
        public static void Circle(ParticleSystem ps, float radius, float thickness) =>
            Shape(ps, ParticleSystemShapeType.Circle, radius, thickness, new Vector3(-90f, 0f, 0f));

        static void Shape(ParticleSystem ps, ParticleSystemShapeType type, float radius, float thickness, Vector3 rotation)
        {
            var shape = ps.shape;
            shape.enabled = true;
            shape.shapeType = type;
            shape.radius = radius;
            shape.radiusThickness = thickness;
            shape.rotation = rotation;
        }

        // Start to end colour over life; the alpha rises from zero over the first fadeIn of it.
        public static void Colors(ParticleSystem ps, Color start, Color end, float fadeIn)
        {
            var gradient = new Gradient();
            // The colour goes linearly from start to end, while alpha has three keys: with fadeIn
            // 0.2, start alpha 1 and end alpha 0, it reads 0 at birth, 1 at 20% of life and 0 at
            // death.
            gradient.SetKeys(
                new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(start.a, fadeIn), new GradientAlphaKey(end.a, 1f) });
            var color = ps.colorOverLifetime;
            color.enabled = true;
            color.color = gradient;
        }

        public static void Grow(ParticleSystem ps, float from, float to) =>
            Size(ps, new AnimationCurve(new Keyframe(0f, from), new Keyframe(1f, to)));

        // A blast ring: most of the growth in the first quarter of its life.
        public static void Blast(ParticleSystem ps, float from, float to) =>
            Size(ps, new AnimationCurve(new Keyframe(0f, from), new Keyframe(0.25f, from + (to - from) * 0.8f), new Keyframe(1f, to)));

        static void Size(ParticleSystem ps, AnimationCurve curve)
        {
            var size = ps.sizeOverLifetime;
            size.enabled = true;
            // The multiplier of 1 makes the curve's values the direct factor applied to each
            // particle's start size.
            size.size = new ParticleSystem.MinMaxCurve(1f, curve);
        }

        public static void Drag(ParticleSystem ps, float amount)
        {
            var limit = ps.limitVelocityOverLifetime;
            limit.enabled = true;
            // Drag slows particles over their life in proportion to amount.
            limit.drag = amount;
        }

        public static void Gravity(ParticleSystem ps, float modifier)
        {
            var main = ps.main;
            main.gravityModifier = modifier;
        }

        // A point light that fades to nothing over duration.
        public static void AddLight(GameObject effect, Color color, float range, float intensity, float duration)
        {
            var child = new GameObject("Light");
            child.transform.SetParent(effect.transform, false);
            var light = child.AddComponent<Light>();
            light.type = LightType.Point;
            light.color = color;
            light.range = range;
            light.intensity = intensity;
            light.shadows = LightShadows.None;
            // The fade starts from the intensity set above, since LightFade reads it in Awake,
            // which runs during AddComponent.
            child.AddComponent<LightFade>().duration = duration;
        }

        public class LightFade : MonoBehaviour
        {
            public float duration;
            Light lamp;
            float start;
            float age;

            void Awake()
            {
                lamp = GetComponent<Light>();
                // The starting intensity is read once here, so it must already be set on the Light
                // before this component is added.
                start = lamp.intensity;
            }

            void Update()
            {
                age += Time.deltaTime;
                // With intensity 4 and duration 0.5, the light is 2 at 0.25 s and 0 from 0.5 s on;
                // the clamp keeps it from going negative.
                lamp.intensity = start * Mathf.Clamp01(1f - age / duration);
            }
        }

        // Additive: the colour tints the texture, drawn after the opaque world at renderQueue.
        public static Material Material(Texture texture, Color color, int renderQueue) =>
            new Material(Shader.Find("Particles/Additive")) { mainTexture = texture, color = color, renderQueue = renderQueue };

        // White textures whose brightness and alpha are f(u, v), u and v from -1 to 1 across the texture.
        public static Texture2D Spark => Draw("Spark", 32, 32, (u, v) => Mathf.Pow(Mathf.Clamp01(1f - Radius(u, v)), 3f));
        /// <summary>
        /// Each of these properties goes through Draw's cache, so repeated reads return the same
        /// texture object. Spark's cube makes a sharper core than SoftDot's smoothed falloff.
        /// </summary>
        public static Texture2D SoftDot => Draw("SoftDot", 32, 32, (u, v) => Smooth(1f - Radius(u, v)));
        /// <summary>
        /// The Ring is brightest at radius 0.85 and fades to zero at 0.12 either side: radius 0.85
        /// gives 1, and 0.97 or 0.73 gives 0.
        /// </summary>
        public static Texture2D Ring => Draw("Ring", 64, 64, (u, v) => Smooth(1f - Mathf.Abs(Radius(u, v) - 0.85f) / 0.12f));
        /// <summary>
        /// The Band is a 64×8 strip, bright along its middle row and fading to its top and bottom
        /// edges; Streak also fades toward both ends along u.
        /// </summary>
        public static Texture2D Band => Draw("Band", 64, 8, (u, v) => Smooth(1f - Mathf.Abs(v)));
        public static Texture2D Streak => Draw("Streak", 64, 8, (u, v) => Smooth(1f - u * u) * Smooth(1f - Mathf.Abs(v)));

        /// <summary>
        /// Textures are keyed by name, so each shape is drawn once unless its texture has been
        /// destroyed.
        /// </summary>
        static readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        static float Radius(float u, float v) => Mathf.Sqrt(u * u + v * v);

        /// <summary>
        /// This is the smoothstep curve on a clamped input: 0.5 gives 0.5, and 0.25 gives 0.15625.
        /// </summary>
        static float Smooth(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3f - 2f * t);
        }

        static Texture2D Draw(string name, int width, int height, System.Func<float, float, float> f)
        {
            // The truth check on the cached texture treats a destroyed texture as absent, so it is
            // drawn again.
            if (textures.TryGetValue(name, out var cached) && cached) return cached;
            var pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // u and v are sampled at pixel centres: x = 0 in a 32-wide texture gives
                    // 0.5/32 × 2 − 1 = −0.96875.
                    float a = f((x + 0.5f) / width * 2f - 1f, (y + 0.5f) / height * 2f - 1f);
                    // Each pixel is white with brightness and alpha both equal to f, so the
                    // additive material's colour does the tinting.
                    pixels[y * width + x] = new Color(a, a, a, a);
                }
            }
            // The texture is created without mipmaps and uploaded by Apply once its pixels are
            // set.
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.name = "FX" + name;
            texture.SetPixels(pixels);
            texture.Apply();
            textures[name] = texture;
            return texture;
        }
    }
}
