// Stand-in for the Unity engine: particle systems (their settings and a count of live particles), plain, for this mod's code to run.
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Counts particles instead of simulating them: each emitted particle is only a remaining lifetime
/// that Simulate counts down. Apart from main and emission, nothing here reads the modules'
/// settings.
/// </summary>
public enum ParticleSystemSimulationSpace
{
    Local, World
}

public enum ParticleSystemScalingMode
{
    Hierarchy, Local
}

public enum ParticleSystemStopBehavior
{
    StopEmitting
}

public enum ParticleSystemRenderMode
{
    Billboard, Stretch, HorizontalBillboard
}

public enum ParticleSystemRenderSpace
{
    View, Local
}

public enum ParticleSystemShapeType
{
    Sphere, Cone, Circle
}

public struct Keyframe
{
    public float time, value;

    public Keyframe(float time, float value) => (this.time, this.value) = (time, value);
}

public class AnimationCurve
{
    public Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
}

public struct GradientColorKey
{
    public Color color;
    public float time;

    public GradientColorKey(Color color, float time) => (this.color, this.time) = (color, time);
}

public struct GradientAlphaKey
{
    public float alpha, time;

    public GradientAlphaKey(float alpha, float time) => (this.alpha, this.time) = (alpha, time);
}

public class Gradient
{
    public GradientColorKey[] colorKeys;
    public GradientAlphaKey[] alphaKeys;

    public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) => (this.colorKeys, this.alphaKeys) = (colorKeys, alphaKeys);
}

public class ParticleSystemRenderer : Renderer
{
    public ParticleSystemRenderMode renderMode;
    public ParticleSystemRenderSpace alignment;
    public float lengthScale = 2f;
}

// The particles are only counted: each lives its start lifetime. The modules are the system's own settings.
public sealed class ParticleSystem : Component
{
    List<float> remaining = new();
    bool playing, emitting;
    float time, pending;
    Vector3 lastPosition;

    public MainModule main { get; private set; } = new();
    public EmissionModule emission { get; private set; } = new();
    public ShapeModule shape { get; private set; } = new();
    public VelocityOverLifetimeModule velocityOverLifetime { get; private set; } = new() { enabled = false };
    public ColorOverLifetimeModule colorOverLifetime { get; private set; } = new() { enabled = false };
    public SizeOverLifetimeModule sizeOverLifetime { get; private set; } = new() { enabled = false };
    public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get; private set; } = new() { enabled = false };

    internal override void OnCopied() => (main, emission, shape, velocityOverLifetime, colorOverLifetime, sizeOverLifetime, limitVelocityOverLifetime) =
        (Copy(main), Copy(emission), Copy(shape), Copy(velocityOverLifetime), Copy(colorOverLifetime), Copy(sizeOverLifetime), Copy(limitVelocityOverLifetime));

    static T Copy<T>(T module) where T : Module => (T)module.Clone();

    internal override void Send(string message)
    {
        if (message == "OnEnable" && main.playOnAwake)
            Play(false);
    }

    public bool isPlaying => playing;
    public int particleCount => remaining.Count;

    ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

    public void Play(bool withChildren = true)
    {
        foreach (ParticleSystem ps in Family(withChildren))
            if (!ps.emitting)
                (ps.playing, ps.emitting, ps.time, ps.pending, ps.lastPosition) = (true, true, 0f, 0f, ps.transform.position);
    }

    // The live particles run out their lives.
    public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
    {
        foreach (ParticleSystem ps in Family(withChildren))
            ps.playing = ps.emitting = false;
    }

    public void Clear(bool withChildren = true)
    {
        foreach (ParticleSystem ps in Family(withChildren))
            ps.remaining.Clear();
    }

    public void Emit(int count)
    {
        for (int i = 0; i < count && remaining.Count < main.maxParticles; i++)
            remaining.Add(main.startLifetime.Sample());
    }

    /// <summary>
    /// The position and velocity in emitParams are dropped here, unlike Unity, which gives the
    /// emitted particles those values.
    /// </summary>
    public void Emit(EmitParams emitParams, int count) => Emit(count);

    // A frame: the particles age and die, then the bursts and rates emit while the system emits.
    internal void Simulate(float dt)
    {
        for (int i = remaining.Count - 1; i >= 0; i--)
            if ((remaining[i] -= dt) <= 0f)
                remaining.RemoveAt(i);
        if (emitting)
        {
            float from = time;
            time += dt;
            if (emission.enabled)
            {
                foreach (Burst burst in emission.bursts)
                    if (burst.time >= from && burst.time < time)
                        Emit(burst.count);
                pending += emission.rateOverTime.Sample() * dt + emission.rateOverDistance.Sample() * Vector3.Distance(transform.position, lastPosition);
                Emit((int)pending);
                pending -= (int)pending;
            }
            lastPosition = transform.position;
            if (time >= main.duration && main.loop)
                time -= main.duration;
            emitting &= time < main.duration;
        }
        playing &= emitting || remaining.Count > 0;
    }

    public struct MinMaxCurve
    {
        public float constantMin, constantMax, curveMultiplier;
        public AnimationCurve curve;

        public MinMaxCurve(float constant) : this(constant, constant)
        {
        }

        public MinMaxCurve(float min, float max) => (constantMin, constantMax, curveMultiplier, curve) = (min, max, 0f, null);
        public MinMaxCurve(float multiplier, AnimationCurve curve) => (constantMin, constantMax, curveMultiplier, this.curve) = (0f, 0f, multiplier, curve);

        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);

        // Random between the two constants (curves shape the drawing, not the count).
        internal float Sample() => constantMin == constantMax ? constantMin : Random.Range(constantMin, constantMax);
    }

    public struct MinMaxGradient
    {
        public Gradient gradient;

        public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
    }

    public struct Burst
    {
        public float time;
        public short count;

        public Burst(float _time, short _count) => (time, count) = (_time, _count);
    }

    public struct EmitParams
    {
        public Vector3 position, velocity;
    }

    public class Module
    {
        public bool enabled = true;

        internal object Clone() => MemberwiseClone();
    }

    public class MainModule : Module
    {
        public bool loop = true, playOnAwake = true;
        public float duration = 5f;
        public int maxParticles = 1000;
        public MinMaxCurve startLifetime = 5f, startSize = 1f, startSpeed = 5f, gravityModifier = 0f;
        public ParticleSystemSimulationSpace simulationSpace;
        public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
    }

    public class EmissionModule : Module
    {
        public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f;
        internal Burst[] bursts = new Burst[0];

        public void SetBursts(Burst[] bursts) => this.bursts = (Burst[])bursts.Clone();
    }

    public class ShapeModule : Module
    {
        public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        public float radius = 1f, radiusThickness = 1f, arc = 360f, randomDirectionAmount;
        public Vector3 rotation;
    }

    public class VelocityOverLifetimeModule : Module
    {
        public ParticleSystemSimulationSpace space;
        public MinMaxCurve x, y, z;
    }

    public class ColorOverLifetimeModule : Module
    {
        public MinMaxGradient color;
    }

    public class SizeOverLifetimeModule : Module
    {
        public MinMaxCurve size = 1f;
    }

    public class LimitVelocityOverLifetimeModule : Module
    {
        public MinMaxCurve drag = 0f;
    }
}
