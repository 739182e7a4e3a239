// Stand-in for the Unity engine: colliders, rigidbodies and physics queries over a flat ground, plain, for this mod's code to run.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Models physics as a flat ground plus sphere and capsule distance fields. Casts march along the
/// ray by the distance at each step, and overlaps test distance against the radius. Each query goes
/// over every enabled collider whose layer the mask includes, the ground among them, and triggers
/// are not modelled.
/// </summary>
public enum QueryTriggerInteraction
{
    UseGlobal, Ignore, Collide
}

public enum CollisionDetectionMode
{
    Discrete, ContinuousDynamic
}

public struct LayerMask
{
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
    public Collider collider;
}

// A distance field: the distance to the surface, negative inside.
public abstract class Collider : Component
{
    public bool enabled = true;

    internal abstract float Distance(Vector3 p);

    internal abstract Vector3 ClosestPoint(Vector3 p);

    // How far a sphere of the radius goes before it touches; never if it starts inside.
    internal virtual bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance)
    {
        distance = 0f;
        float gap = Distance(origin) - radius;
        // After 100 steps the march gives up and reports no hit, so a cast grazing a surface can
        // miss where Unity's exact cast would hit.
        for (int i = 0; i < 100 && gap >= 0f && distance <= maxDistance; i++)
        {
            if (gap < 1e-4f)
                return true;
            distance += gap;
            gap = Distance(origin + direction * distance) - radius;
        }
        return false;
    }

    // The outward direction of the surface at p: the field's gradient.
    internal Vector3 Normal(Vector3 p) => new Vector3(Distance(p + new Vector3(1e-3f, 0f)) - Distance(p),
        Distance(p + new Vector3(0f, 1e-3f)) - Distance(p), Distance(p + new Vector3(0f, 0f, 1e-3f)) - Distance(p)).normalized;

    internal float Scale => Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Max(Mathf.Abs(transform.lossyScale.y), Mathf.Abs(transform.lossyScale.z)));

    internal static Vector3 Round(Vector3 p, Vector3 core, float radius) =>
        (p - core).magnitude <= radius ? p : core + (p - core).normalized * radius;

    internal static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p) =>
        (b - a).sqrMagnitude < 1e-12f ? a : a + (b - a) * Mathf.Clamp01(Vector3.Dot(p - a, b - a) / (b - a).sqrMagnitude);
}

public class SphereCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;

    internal override float Distance(Vector3 p) => (p - transform.TransformPoint(center)).magnitude - radius * Scale;
    internal override Vector3 ClosestPoint(Vector3 p) => Round(p, transform.TransformPoint(center), radius * Scale);
}

public class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f, height = 2f;
    public int direction = 1;

    Vector3 Core(Vector3 p)
    {
        Vector3 axis = (direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up) * Mathf.Max(0f, height * 0.5f - radius);
        return OnSegment(transform.TransformPoint(center - axis), transform.TransformPoint(center + axis), p);
    }

    internal override float Distance(Vector3 p) => (p - Core(p)).magnitude - radius * Scale;
    internal override Vector3 ClosestPoint(Vector3 p) => Round(p, Core(p), radius * Scale);
}

// The world: the ground plane y = 0 on layer 0, solid below.
sealed class GroundCollider : Collider
{
    internal override float Distance(Vector3 p) => p.y;
    internal override Vector3 ClosestPoint(Vector3 p) => new Vector3(p.x, Mathf.Min(p.y, 0f), p.z);

    internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out float distance)
    {
        distance = (origin.y - radius) / -direction.y;
        return origin.y >= radius && direction.y < 0f && distance <= maxDistance;
    }
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool useGravity = true, freezeRotation;
    public CollisionDetectionMode collisionDetectionMode;

    /// <summary>
    /// Only the ground stops a body here, unlike Unity, where a rigidbody collides with every
    /// collider, and mass, drag and rotation are not simulated.
    /// </summary>
    internal void Integrate(float dt)
    {
        if (useGravity)
            velocity += Physics.gravity * dt;
        Vector3 p = transform.position + velocity * dt;
        if (p.y < 0f)
            (p.y, velocity.y) = (0f, Mathf.Max(velocity.y, 0f));
        transform.position = p;
    }
}

public static class Physics
{
    public const int DefaultRaycastLayers = -5, AllLayers = -1;
    public static Vector3 gravity = new Vector3(0f, -9.81f);

    static Collider groundCollider;
    static readonly List<(Collider, Collider)> ignored = new();

    // The ground's collider, on a "World" object outside the scene.
    internal static Collider ground => groundCollider ?? (groundCollider = new GameObject("World", false).AddComponent<GroundCollider>());

    public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
    {
        ignored.RemoveAll(p => IsPair(p, collider1, collider2));
        if (ignore)
            ignored.Add((collider1, collider2));
    }

    internal static bool IsIgnored(Collider a, Collider b) => ignored.Exists(p => IsPair(p, a, b));

    static bool IsPair((Collider, Collider) p, Collider a, Collider b) =>
        ReferenceEquals(p.Item1, a) && ReferenceEquals(p.Item2, b) || ReferenceEquals(p.Item1, b) && ReferenceEquals(p.Item2, a);

    internal static Vector3 Clamp(Vector3 v, Vector3 h) => new Vector3(Mathf.Clamp(v.x, -h.x, h.x), Mathf.Clamp(v.y, -h.y, h.y), Mathf.Clamp(v.z, -h.z, h.z));

    static List<Collider> Candidates(int mask) =>
        Object.FindObjectsOfType<Collider>().Append(ground).Where(c => (mask & (1 << c.gameObject.layer)) != 0 && c.enabled).ToList();

    static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int mask)
    {
        direction = direction.normalized;
        hit = default;
        hit.distance = float.PositiveInfinity;
        foreach (Collider c in Candidates(mask))
            if (c.Cast(origin, direction, radius, maxDistance, out float distance) && distance < hit.distance)
                hit = new RaycastHit { collider = c, distance = distance, point = c.ClosestPoint(origin + direction * distance) };
        return hit.collider;
    }

    /// <summary>
    /// The query argument is ignored here, so every matching collider is hit, while Unity uses it
    /// to include or skip triggers.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
        int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = 0) =>
        Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask);

    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
        int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = 0) =>
        Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask);

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction query = 0) =>
        Candidates(layerMask).FindAll(c => c.Distance(position) <= radius).ToArray();

    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
        QueryTriggerInteraction query = 0) =>
        Overlap(c => center + orientation * Clamp(Quaternion.Inverse(orientation) * (c - center), halfExtents), center, 1e-3f, layerMask);

    public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction query = 0) =>
        Overlap(c => Collider.OnSegment(point0, point1, c), (point0 + point1) * 0.5f, radius, layerMask);

    // Approximate: the closest points of the shape and each collider are found by projecting back and forth.
    static Collider[] Overlap(System.Func<Vector3, Vector3> onShape, Vector3 start, float radius, int mask) =>
        Candidates(mask).FindAll(c =>
        {
            Vector3 p = start;
            for (int i = 0; i < 6; i++)
                p = onShape(c.ClosestPoint(p));
            return c.Distance(p) <= radius;
        }).ToArray();
}
