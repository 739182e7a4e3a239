// Stand-in for Risk of Rain 2: projectiles (firing, flight, impacts, damage), plain, for this mod's code to run.
using System.Collections.Generic;
using System.Linq;
using R2API;
using UnityEngine;

namespace RoR2.Projectile;

/// <summary>
/// Only these fields exist here; the game's FireProjectileInfo also carries a target, speed and
/// fuse overrides, a proc chain mask and a damage colour, which this stub neither has nor applies.
/// </summary>
public struct FireProjectileInfo
{
    public GameObject projectilePrefab, owner;
    public Vector3 position;
    public Quaternion rotation;
    public float damage, force;
    public bool crit;
    public DamageTypeCombo? damageTypeOverride;
}

public struct ProjectileImpactInfo
{
    public Collider collider;
    public Vector3 estimatedPointOfImpact, estimatedImpactNormal;
}

public interface IProjectileImpactBehavior
{
    void OnProjectileImpact(ProjectileImpactInfo impactInfo);
}

public class ProjectileManager
{
    public static readonly ProjectileManager instance = new();

    public void FireProjectile(FireProjectileInfo info)
    {
        GameObject projectile = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
        projectile.GetComponent<ProjectileController>().owner = info.owner;
        projectile.GetComponent<TeamFilter>().teamIndex = (info.owner ? info.owner.GetComponent<TeamComponent>() : null)?.teamIndex ?? TeamIndex.None;
        ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
        damage.damage = info.damage;
        damage.force = info.force;
        damage.crit = info.crit;
        damage.damageType = info.damageTypeOverride ?? damage.damageType;
    }
}

public class TeamFilter : MonoBehaviour
{
    public TeamIndex teamIndex = TeamIndex.None;
}

public class ProjectileDamage : MonoBehaviour
{
    public float damage, force;
    public bool crit;
    public DamageTypeCombo damageType;
}

public class ProjectileController : MonoBehaviour
{
    public GameObject owner, ghostPrefab;
    public float procCoefficient = 1f;
    public string startSound;
    internal bool finished;
    Vector3 last;
    HashSet<Collider> touched;

    internal TeamIndex team => GetComponent<TeamFilter>().teamIndex;

    void Start()
    {
        touched = new();
        last = transform.position;
        Util.PlaySound(startSound, gameObject);
        if (!ghostPrefab) return;
        GameObject ghost = Instantiate(ghostPrefab, transform.position, transform.rotation);
        (ghost.GetComponent<ProjectileGhostController>() ?? ghost.AddComponent<ProjectileGhostController>()).authorityTransform = transform;
    }

    // Sweeps its sphere over the last step: each collider met for the first time is an impact.
    void FixedUpdate()
    {
        // The game's controller learns of impacts from Unity's collision and trigger callbacks on
        // the projectile's own collider; this stub instead sweeps a capsule from the last step's
        // position to this one, with radius 0.5 when there is no SphereCollider, and counts each
        // collider at most once per projectile.
        Vector3 from = last, to = last = transform.position;
        SphereCollider sphere = GetComponent<SphereCollider>();
        var impacts = new List<(float, ProjectileImpactInfo)>();
        foreach (Collider collider in Physics.OverlapCapsule(from, to, sphere ? sphere.radius : 0.5f,
            LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
        {
            HurtBox hurtBox = collider.GetComponent<HurtBox>();
            if (touched.Contains(collider) || sphere && Physics.IsIgnored(sphere, collider)
                || (hurtBox ? hurtBox.healthComponent && hurtBox.healthComponent.gameObject == owner : OnCharacter(collider.transform))
                || collider == Physics.ground && to.y >= from.y && to.y > 0f)
                continue;
            Vector3 point = collider.ClosestPoint(to);
            impacts.Add(((point - from).sqrMagnitude, new ProjectileImpactInfo
                { collider = collider, estimatedPointOfImpact = point, estimatedImpactNormal = collider.Normal(point) }));
        }
        foreach (var (_, impact) in impacts.OrderBy(i => i.Item1))
        {
            touched.Add(impact.collider);
            foreach (IProjectileImpactBehavior behavior in GetComponents<IProjectileImpactBehavior>())
                if (!finished) behavior.OnProjectileImpact(impact);
        }
    }

    // A character's own collider (not a hurt box) is neither world nor target.
    static bool OnCharacter(Transform t) => t && (t.GetComponent<CharacterBody>() || OnCharacter(t.parent));

    internal static HealthComponent Victim(ProjectileImpactInfo impact) => impact.collider.GetComponent<HurtBox>()?.healthComponent;

    internal void Finish()
    {
        finished = true;
        Destroy(gameObject);
    }
}

public class ProjectileGhostController : MonoBehaviour
{
    public Transform authorityTransform;

    void Update()
    {
        if (!authorityTransform)
        {
            Destroy(gameObject);
            return;
        }
        transform.position = authorityTransform.position;
        transform.rotation = authorityTransform.rotation;
    }
}

// Flies forward: its rigidbody's velocity, set once or every step (updateAfterFiring).
public class ProjectileSimple : MonoBehaviour
{
    public float desiredForwardSpeed, lifetime = 5f;
    public bool updateAfterFiring;
    float age;

    void FixedUpdate()
    {
        if (updateAfterFiring || age == 0f) GetComponent<Rigidbody>().velocity = transform.forward * desiredForwardSpeed;
        if ((age += Time.fixedDeltaTime) >= lifetime) GetComponent<ProjectileController>().Finish();
    }
}

public class ProjectileSingleTargetImpact : MonoBehaviour, IProjectileImpactBehavior
{
    public bool destroyOnWorld, destroyWhenNotAlive;
    public GameObject impactEffect;
    public NetworkSoundEventDef enemyHitSound;

    public void OnProjectileImpact(ProjectileImpactInfo impact)
    {
        ProjectileController controller = GetComponent<ProjectileController>();
        HealthComponent victim = ProjectileController.Victim(impact);
        if (!victim || !victim.alive)
        {
            if (victim ? destroyWhenNotAlive : destroyOnWorld) controller.Finish();
            return;
        }
        if (FriendlyFireManager.ShouldDirectHitProceed(victim, controller.team))
        {
            ProjectileDamage damage = GetComponent<ProjectileDamage>();
            var info = new DamageInfo
            {
                attacker = controller.owner, inflictor = gameObject, damage = damage.damage, crit = damage.crit, damageType = damage.damageType,
                force = transform.forward * damage.force, position = impact.estimatedPointOfImpact, procCoefficient = controller.procCoefficient,
            };
            GetComponent<DamageAPI.ModdedDamageTypeHolderComponent>()?.CopyTo(info);
            victim.TakeDamage(info);
            EffectManager.SimpleImpactEffect(impactEffect, impact.estimatedPointOfImpact, impact.estimatedImpactNormal, true);
            if (enemyHitSound) Util.PlaySound(enemyHitSound.eventName, gameObject);
        }
        controller.Finish();
    }
}

// A blast where it lands, or when its lifetime runs out.
public class ProjectileImpactExplosion : MonoBehaviour, IProjectileImpactBehavior
{
    public float blastRadius, blastDamageCoefficient = 1f, blastProcCoefficient = 1f, lifetime = 5f;
    public bool destroyOnEnemy = true, destroyOnWorld;
    /// <summary>
    /// The game's version has a separate lifetimeAfterImpact countdown that an impact starts; this
    /// stub has no such countdown.
    /// </summary>
    public bool timerAfterImpact; // only the lifetime sets it off
    public BlastAttack.FalloffModel falloffModel;
    public GameObject impactEffect;
    float age;

    void FixedUpdate()
    {
        if ((age += Time.fixedDeltaTime) >= lifetime) Detonate(transform.position);
    }

    public void OnProjectileImpact(ProjectileImpactInfo impact)
    {
        HealthComponent victim = ProjectileController.Victim(impact);
        if (!timerAfterImpact && (victim ? destroyOnEnemy && victim.alive
            && FriendlyFireManager.ShouldDirectHitProceed(victim, GetComponent<ProjectileController>().team) : destroyOnWorld))
            Detonate(impact.estimatedPointOfImpact);
    }

    void Detonate(Vector3 point)
    {
        ProjectileController controller = GetComponent<ProjectileController>();
        ProjectileDamage damage = GetComponent<ProjectileDamage>();
        if (controller.finished) return;
        // falloffModel is not handed to the blast here, so the BlastAttack keeps its own default
        // falloff, where the game's projectile passes its falloffModel on.
        new BlastAttack
        {
            attacker = controller.owner, inflictor = gameObject, teamIndex = controller.team, position = point, radius = blastRadius,
            baseDamage = damage.damage * blastDamageCoefficient, baseForce = damage.force, procCoefficient = blastProcCoefficient,
            crit = damage.crit, damageType = damage.damageType,
        }.Fire();
        EffectManager.SpawnEffect(impactEffect, new EffectData { origin = point, scale = blastRadius }, true);
        controller.Finish();
    }
}
