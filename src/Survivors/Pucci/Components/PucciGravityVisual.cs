/*
 * Draws C-Moon's field on every instance, following the body's feet. Begin starts or refreshes the
 * timer. Start builds, once, an unparented holder with an edge ring, an inner ring, falling rain,
 * dust and a light. Update moves the holder, fits the edge ring to the terrain with downward
 * raycasts, and sweeps the inner ring inward. It also fades everything in over 0.4 s and out over
 * the 0.5 s after the timer expires. OnDestroy lets live particles finish and then removes the
 * holder.
 */
using JJBAMod.Modules;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Pucci.Components
{
    // Presentation for C-Moon's field: a ring of light on the ground, falling motes and drifting dust
    // inside it, and a sweeping inner ring. Runs on every client; the server's PucciGravityField carries
    // the actual effect. Runs for the duration given.
    public class PucciGravityVisual : MonoBehaviour
    {
        const int segments = 72;
        /// <summary>
        /// One buffer holds the positions for both rings in turn. heights keeps the latest ground
        /// offsets between remeasures.
        /// </summary>
        readonly Vector3[] points = new Vector3[segments];
        readonly float[] heights = new float[segments];

        CharacterBody body;
        float remaining;
        float age;
        GameObject holder;
        LineRenderer edge;
        LineRenderer inner;
        ParticleSystem rain;
        ParticleSystem dust;
        Light glow;
        float groundTimer;

        /// <summary>
        /// Resetting age on a refresh replays the 0.4 s fade-in. Start is not run again, so the
        /// existing objects are reused.
        /// </summary>
        public static void Begin(CharacterBody body, float duration)
        {
            var visual = body.GetComponent<PucciGravityVisual>()
                ?? body.gameObject.AddComponent<PucciGravityVisual>();
            visual.body = body;
            visual.remaining = duration;
            visual.age = 0f;
        }

        void Start()
        {
            float radius = PucciStaticValues.gravityRadius;
            // The holder is not parented to the body. Update moves it to the feet each frame, and
            // it can outlive this component.
            holder = new GameObject("PucciGravityVisual");
            edge = Line(FX.Band, 0.9f);
            inner = Line(FX.Streak, 0.5f);
            inner.textureMode = LineTextureMode.Tile;
            // This changes the material made for this line alone, stretching the streak texture
            // into tiles a quarter unit apart.
            inner.sharedMaterial.mainTextureScale = new Vector2(0.25f, 1f);

            rain = FX.Particles(holder, "Rain", FX.Spark, FX.Facing.Local);
            var main = rain.main;
            main.loop = true;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.maxParticles = 400;
            FX.Life(rain, 0.45f, 0.6f, 0.15f, 0.3f);
            FX.Circle(rain, radius, 1f);
            // Rain starts 14 units above the feet and falls at 30 units/s for 0.45–0.6 s, which is
            // 13.5–18 units, so it lands around ground level.
            rain.transform.localPosition = new Vector3(0f, 14f, 0f);
            var velocity = rain.velocityOverLifetime;
            velocity.enabled = true;
            velocity.space = ParticleSystemSimulationSpace.World;
            velocity.x = 0f;
            velocity.y = -30f;
            velocity.z = 0f;
            var emission = rain.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(90f);
            FX.Colors(rain, new Color(0.35f, 1f, 0.3f, 0.9f), new Color(1f, 1f, 1f, 0.3f), 0.1f);
            rain.Play();

            dust = FX.Particles(holder, "Dust", FX.SoftDot, FX.Facing.None);
            main = dust.main;
            main.loop = true;
            main.maxParticles = 300;
            FX.Life(dust, 1f, 1.3f, 1f, 2f, -radius * 0.85f, -radius * 0.65f);
            FX.Circle(dust, radius, 0.1f);
            emission = dust.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(40f);
            FX.Colors(dust, new Color(0.45f, 0.85f, 0.4f, 0.3f), new Color(0.06f, 0.45f, 0.12f, 0f), 0.2f);
            dust.Play();

            var lightHolder = new GameObject("Glow");
            lightHolder.transform.SetParent(holder.transform, false);
            lightHolder.transform.localPosition = Vector3.up * 3f;
            glow = lightHolder.AddComponent<Light>();
            glow.type = LightType.Point;
            glow.color = PucciFX.cMoonGreen;
            // The light's range is 20% larger than the field radius, so it also lights the edge
            // ring.
            glow.range = radius * 1.2f;
            glow.shadows = LightShadows.None;
        }

        LineRenderer Line(Texture texture, float width)
        {
            var holderLine = new GameObject("Line");
            holderLine.transform.SetParent(holder.transform, false);
            var line = holderLine.AddComponent<LineRenderer>();
            line.sharedMaterial = FX.Material(texture, Color.white, 3100);
            line.loop = true;
            line.positionCount = segments;
            line.useWorldSpace = true;
            line.widthMultiplier = width;
            line.alignment = LineAlignment.View;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
            return line;
        }

        void Update()
        {
            // Removes itself if the body or holder is gone. OnDestroy then cleans up what remains.
            if (!body || !holder)
            {
                Destroy(this);
                return;
            }
            float deltaTime = Time.deltaTime;
            age += deltaTime;
            remaining -= deltaTime;
            // The extra 0.5 s past the timer covers the fade-out before teardown.
            if (remaining <= -0.5f)
            {
                Destroy(this);
                return;
            }
            // Fade-in times fade-out. At age 0.2 the first factor is 0.5. At remaining -0.25 the
            // second is 0.5. In between both are 1.
            float effect = Mathf.Clamp01(age / 0.4f) * Mathf.Clamp01((remaining + 0.5f) / 0.5f);
            // Wind the particles out once the effect clock runs down, so the field fizzles rather than
            // being cut off mid-shower; a recast winds them back in.
            var emission = rain.emission;
            emission.enabled = remaining > 0f;
            emission = dust.emission;
            emission.enabled = remaining > 0f;
            Vector3 center = body.footPosition;
            holder.transform.position = center;

            float radius = PucciStaticValues.gravityRadius;
            groundTimer -= deltaTime;
            bool remeasure = groundTimer <= 0f;
            // Throttles the 72 ground raycasts to once every 0.15 s. Between remeasures the old
            // heights ride along with the moving centre.
            if (remeasure) groundTimer = 0.15f;
            for (int i = 0; i < segments; i++)
            {
                float angle = i * Mathf.PI * 2f / segments;
                var point = center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
                if (remeasure)
                    heights[i] = Physics.Raycast(point + Vector3.up * 10f, Vector3.down, out var hit, 30f,
                        LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                        ? hit.point.y - center.y : 0f;
                // The 0.25 lift keeps the ring from sinking into the surface it follows.
                points[i] = point + Vector3.up * (heights[i] + 0.25f);
            }
            edge.SetPositions(points);

            // The inner ring sweeps inward from the edge, fading in and out as it goes.
            float travel = Mathf.Repeat(age * 0.7f, 1f);
            // travel repeats about every 1.43 s (1 / 0.7), shrinking the ring from the full radius
            // down to 15% of it before it snaps back out.
            float innerRadius = radius * Mathf.Lerp(1f, 0.15f, travel);
            float spin = age * 0.8f;
            for (int i = 0; i < segments; i++)
            {
                float angle = i * Mathf.PI * 2f / segments + spin;
                points[i] = center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle))
                    * innerRadius + Vector3.up * 0.4f;
            }
            inner.SetPositions(points);

            // The pulse swings between 0.5 and 1.0, modulating edge alpha and light intensity.
            float pulse = 0.75f + 0.25f * Mathf.Sin(age * 6f);
            var edgeColor = new Color(0.4f, 1f, 0.35f, effect * pulse);
            edge.startColor = edge.endColor = edgeColor;
            var innerColor = new Color(0.8f, 1f, 0.75f,
                effect * Mathf.Sin(travel * Mathf.PI) * 0.8f);
            inner.startColor = inner.endColor = innerColor;
            glow.intensity = 1.6f * effect * pulse;
        }

        void OnDestroy()
        {
            if (holder)
            {
                // Stopping emission only lets particles already in flight live out their lifetime.
                // The 1.5 s delay on the holder gives them that time.
                if (rain) rain.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                if (dust) dust.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                if (edge) Destroy(edge.gameObject);
                if (inner) Destroy(inner.gameObject);
                Destroy(holder, 1.5f);
            }
        }
    }
}
