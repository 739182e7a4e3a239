// Stand-in for Risk of Rain 2: health, damage, hurt boxes, melee and blast attacks, searches and bleeding, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2;

[Flags]
public enum DamageType : uint { Stun1s = 1, BleedOnHit = 2, DoT = 4 }

public enum DamageTypeExtended : uint { Generic }

public enum DamageSource : uint { Special }

public enum DamageColorIndex { Default, Bleed }

// Only the damage type is kept: nothing reads the rest.
public struct DamageTypeCombo
{
    public static readonly DamageTypeCombo Generic, GenericPrimary, GenericSecondary, GenericUtility, GenericSpecial;

    public DamageType damageType;

    public DamageTypeCombo(DamageType damageType, DamageTypeExtended damageTypeExtended, DamageSource damageSource) => this.damageType = damageType;

    public static implicit operator DamageTypeCombo(DamageType damageType) => new() { damageType = damageType };
}

public class DamageInfo
{
    public GameObject attacker, inflictor;
    public float damage, procCoefficient = 1f;
    public bool crit, rejected;
    public Vector3 position, force;
    public DamageTypeCombo damageType;
    public DamageColorIndex damageColorIndex;
}

public class DamageReport(DamageInfo damageInfo, HealthComponent victim)
{
    public readonly DamageInfo damageInfo = damageInfo;
    public readonly HealthComponent victim = victim;
    public readonly CharacterBody victimBody = victim.body,
        attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
}

public class GlobalEventManager
{
    public static readonly GlobalEventManager instance = new();

    public static event Action<DamageReport> onServerDamageDealt;

    internal static void ServerDamageDealt(DamageReport report) => onServerDamageDealt?.Invoke(report);

    // Item procs: none here.
    public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) { }
    public void OnHitAll(DamageInfo damageInfo, GameObject hitObject) { }
}

public static class FriendlyFireManager
{
    /// <summary>
    /// Same-team hits are always refused here; the game lets them through while friendly fire is
    /// on.
    /// </summary>
    public static bool ShouldDirectHitProceed(HealthComponent victim, TeamIndex attackerTeam)
    {
        TeamComponent team = victim && victim.body ? victim.body.teamComponent : null;
        return victim && (!team || team.teamIndex != attackerTeam);
    }
}

public class HealthComponent : MonoBehaviour
{
    public float health;
    internal bool initialized;

    public CharacterBody body => GetComponent<CharacterBody>();
    public float fullHealth => body ? body.maxHealth : 0f;
    public float fullCombinedHealth => fullHealth;
    public bool alive => health > 0f;

    void FixedUpdate()
    {
        CharacterBody b = body;
        if (alive && b && health < fullHealth)
            health = Mathf.Min(fullHealth, health + b.baseRegen * Time.fixedDeltaTime);
    }

    // Crits double, armour reduces; stuns, bleeds and force follow; the report goes out; at zero the body dies.
    public void TakeDamage(DamageInfo damageInfo)
    {
        CharacterBody b = body;
        damageInfo.rejected = b && b.HasBuff(RoR2Content.Buffs.HiddenInvincibility);
        if (!alive || damageInfo.rejected)
            return;
        // Uses baseArmor and counts negative armour as zero; the game uses the body's computed
        // armour, and negative armour raises damage there.
        health = Mathf.Max(0f, health - damageInfo.damage * (damageInfo.crit ? 2f : 1f) * 100f / (100f + Mathf.Max(0f, b ? b.baseArmor : 0f)));
        if (damageInfo.force != Vector3.zero)
            TakeDamageForce(damageInfo.force);
        DamageType type = damageInfo.damageType.damageType;
        // Any body with a machine named Body is stunned here; the game stuns through the victim's
        // SetStateOnHurt, which may forbid it.
        if (alive && (type & DamageType.Stun1s) != 0)
            EntityStateMachine.FindByCustomName(gameObject, "Body")?.SetInterruptState(new StunState(), InterruptPriority.Pain);
        // Bleed lasts a flat 3 seconds here; the game multiplies those 3 seconds by the hit's proc
        // coefficient.
        if (alive && (type & DamageType.BleedOnHit) != 0)
            DotController.InflictDot(gameObject, damageInfo.attacker, null, DotController.DotIndex.Bleed, 3f);
        GlobalEventManager.ServerDamageDealt(new DamageReport(damageInfo, this));
        if (alive)
            return;
        if (b)
            b.OnDeath();
        if (b && b.master && !b.master.isPlayer)
            Destroy(b.master.gameObject);
        Destroy(gameObject);
    }

    public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
    {
        CharacterBody b = body;
        if (b && b.characterMotor)
            b.characterMotor.ApplyForce(force, disableAirControlUntilCollision);
        else if (b && b.rigidbody)
            b.rigidbody.velocity += force / 100f;
    }
}

public class HurtBox : MonoBehaviour
{
    public HealthComponent healthComponent;
    public bool isBullseye;

    public Collider collider => GetComponent<Collider>();

    internal TeamIndex teamIndex => (healthComponent ? healthComponent.GetComponent<TeamComponent>() : null)?.teamIndex ?? TeamIndex.None;

    internal Vector3 center => collider ? Center(collider) : transform.position;

    internal static Vector3 Center(Collider c) =>
        c is CapsuleCollider cc ? c.transform.TransformPoint(cc.center)
        : c is SphereCollider sc ? c.transform.TransformPoint(sc.center) : c.transform.position;
}

// A hurt box by its body's root and its place among the body's hurt boxes.
public struct HurtBoxReference
{
    public GameObject rootObject;
    public byte hurtBoxIndexPlusOne;

    public static HurtBoxReference FromHurtBox(HurtBox hurtBox)
    {
        if (!hurtBox || !hurtBox.healthComponent)
            return default;
        GameObject root = hurtBox.healthComponent.gameObject;
        return new HurtBoxReference
            { rootObject = root, hurtBoxIndexPlusOne = (byte)(Array.IndexOf(root.GetComponentsInChildren<HurtBox>(), hurtBox) + 1) };
    }

    public HurtBox ResolveHurtBox() =>
        rootObject && hurtBoxIndexPlusOne > 0 ? rootObject.GetComponentsInChildren<HurtBox>().ElementAtOrDefault(hurtBoxIndexPlusOne - 1) : null;
}

public static class NetworkExtensions
{
    public static void Write(this NetworkWriter writer, HurtBoxReference reference)
    {
        writer.Write(reference.rootObject);
        writer.Write(reference.hurtBoxIndexPlusOne);
    }

    public static HurtBoxReference ReadHurtBoxReference(this NetworkReader reader) =>
        new() { rootObject = reader.ReadGameObject(), hurtBoxIndexPlusOne = reader.ReadByte() };
}

public class HitBox : MonoBehaviour { }

public class HitBoxGroup : MonoBehaviour
{
    public string groupName;
    public HitBox[] hitBoxes = new HitBox[0];
}

// Hits each enemy inside any of the group's boxes once over the attack's life.
public class OverlapAttack
{
    public GameObject attacker, inflictor, hitEffectPrefab;
    public TeamIndex teamIndex;
    public float damage, procCoefficient, pushAwayForce;
    public Vector3 forceVector;
    public HitBoxGroup hitBoxGroup;
    public bool isCrit;
    public DamageTypeCombo damageType;
    public NetworkSoundEventIndex impactSound;
    readonly HashSet<HealthComponent> struck = new();

    /// <summary>
    /// hitResults is never filled here; the game adds each hurt box it hits to that list.
    /// </summary>
    public bool Fire(List<HurtBox> hitResults = null)
    {
        if (!hitBoxGroup)
            return false;
        var colliders = new List<Collider>();
        foreach (HitBox box in hitBoxGroup.hitBoxes)
            if (box && box.gameObject.activeInHierarchy)
                colliders.AddRange(Physics.OverlapBox(box.transform.position, box.transform.lossyScale * 0.5f, box.transform.rotation,
                    LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide));
        bool hit = false;
        Vector3 from = attacker ? attacker.transform.position : hitBoxGroup.transform.position;
        foreach (var (box, health) in Enemies(colliders, attacker, teamIndex))
        {
            if (!struck.Add(health))
                continue;
            hit = true;
            Vector3 position = box.center, away = position - from;
            away.y = 0f;
            away = away.normalized;
            health.TakeDamage(new DamageInfo
            {
                attacker = attacker, inflictor = inflictor, damage = damage, crit = isCrit, position = position,
                force = forceVector + away * pushAwayForce, procCoefficient = procCoefficient, damageType = damageType,
            });
            EffectManager.SimpleImpactEffect(hitEffectPrefab, position, -away, true);
            EntitySoundManager.EmitSoundServer(impactSound, health.gameObject);
        }
        return hit;
    }

    // The living enemies with hurt boxes among the colliders, each once.
    internal static List<(HurtBox box, HealthComponent health)> Enemies(IEnumerable<Collider> colliders, GameObject attacker, TeamIndex team)
    {
        var seen = new HashSet<HealthComponent>();
        var enemies = new List<(HurtBox, HealthComponent)>();
        foreach (Collider c in colliders)
        {
            HurtBox box = c ? c.GetComponent<HurtBox>() : null;
            HealthComponent health = box ? box.healthComponent : null;
            if (health && health.alive && health.gameObject != attacker && seen.Add(health) && FriendlyFireManager.ShouldDirectHitProceed(health, team))
                enemies.Add((box, health));
        }
        return enemies;
    }
}

// Hits each enemy within the radius once, in full (no falloff).
public class BlastAttack
{
    public enum FalloffModel { None }

    public GameObject attacker, inflictor;
    public TeamIndex teamIndex;
    public float baseDamage, baseForce, radius, procCoefficient;
    public Vector3 position;
    public bool crit;
    public DamageTypeCombo damageType;

    public void Fire()
    {
        var colliders = Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);
        foreach (var (box, health) in OverlapAttack.Enemies(colliders, attacker, teamIndex))
            health.TakeDamage(new DamageInfo
            {
                attacker = attacker, inflictor = inflictor, damage = baseDamage, crit = crit, position = box.center,
                force = (box.center - position).normalized * baseForce, procCoefficient = procCoefficient, damageType = damageType,
            });
    }
}

// The main hurt boxes of living bodies of the teams, within the distance and angle, nearest first.
public class BullseyeSearch
{
    public enum SortMode { Distance }

    public TeamMask teamMaskFilter;
    public bool filterByLoS;
    public Vector3 searchOrigin, searchDirection;
    /// <summary>
    /// Both start at zero, so left unset they pass only a body at the search origin; the game
    /// starts them at infinity and 180 degrees.
    /// </summary>
    public float maxDistanceFilter, maxAngleFilter;
    public SortMode sortMode;
    List<HurtBox> results = new();

    public void RefreshCandidates()
    {
        var found = new List<(HurtBox box, float distance)>();
        foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
        {
            // Only each body's main hurt box is a candidate; the game searches every hurt box
            // marked as a bullseye.
            HurtBox box = body ? body.mainHurtBox : null;
            if (!box || !body.healthComponent || !body.healthComponent.alive || !teamMaskFilter.HasTeam(box.teamIndex))
                continue;
            Vector3 to = box.center - searchOrigin;
            float distance = to.magnitude;
            float angle = searchDirection.sqrMagnitude > 0f && distance > 0f
                ? (float)Math.Acos(Mathf.Clamp(Vector3.Dot(searchDirection.normalized, to / distance), -1f, 1f)) * Mathf.Rad2Deg : 0f;
            if (distance > maxDistanceFilter || angle > maxAngleFilter)
                continue;
            if (filterByLoS && distance > 0f
                && Physics.Raycast(searchOrigin, to / distance, out RaycastHit _, distance, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                continue;
            found.Add((box, distance));
        }
        found.Sort((a, b) => a.distance.CompareTo(b.distance));
        results = found.Select(f => f.box).ToList();
    }

    public IEnumerable<HurtBox> GetResults() => results;
}

public struct LayerIndex
{
    public int intVal;

    public LayerMask mask => 1 << intVal;

    public static readonly LayerIndex world = new() { intVal = 0 }, entityPrecise = new() { intVal = 10 };
}

// Bleeding: each stack deals 20% of its attacker's damage every quarter second while it lasts; one Bleeding buff a stack.
public class DotController : MonoBehaviour
{
    public enum DotIndex { Bleed }

    const float interval = 0.25f;

    class Stack
    {
        public GameObject attacker;
        public float damage, remaining, tick = interval;
    }

    List<Stack> stacks = new();

    public static void InflictDot(GameObject victimObject, GameObject attackerObject, HurtBox hitHurtBox, DotIndex dotIndex, float duration)
    {
        HealthComponent health = victimObject ? victimObject.GetComponent<HealthComponent>() : null;
        if (!health || !health.alive)
            return;
        DotController dot = victimObject.GetComponent<DotController>() ?? victimObject.AddComponent<DotController>();
        CharacterBody attacker = attackerObject ? attackerObject.GetComponent<CharacterBody>() : null;
        dot.stacks.Add(new Stack { attacker = attackerObject, damage = (attacker ? attacker.damage : 0f) * 0.2f, remaining = duration });
        dot.Sync();
    }

    void FixedUpdate()
    {
        HealthComponent health = GetComponent<HealthComponent>();
        for (int i = stacks.Count - 1; i >= 0; i--)
        {
            Stack s = stacks[i];
            s.remaining -= Time.fixedDeltaTime;
            s.tick -= Time.fixedDeltaTime;
            // Each stack has its own timer and hit; the game ticks all of a dot's stacks together
            // and deals their summed damage as one hit.
            if (s.tick <= 0f)
            {
                s.tick += interval;
                if (health && health.alive && s.damage > 0f)
                    health.TakeDamage(new DamageInfo
                    {
                        attacker = s.attacker, inflictor = gameObject, damage = s.damage, position = transform.position, procCoefficient = 0f,
                        damageType = DamageType.DoT, damageColorIndex = DamageColorIndex.Bleed,
                    });
            }
            if (s.remaining <= 0f)
                stacks.RemoveAt(i);
        }
        Sync();
    }

    void Sync() => GetComponent<CharacterBody>()?.SetBuffCount(RoR2Content.Buffs.Bleeding.buffIndex, stacks.Count);
}
