// Stand-in for Risk of Rain 2: the game's resources this mod loads by path, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Projectile;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2;

public class ApplyTorqueOnStart : MonoBehaviour { }

public static class LegacyResourcesAPI
{
    // Each built once, as a prefab, when first loaded.
    static readonly Dictionary<string, Lazy<Object>> resources = new()
    {
        ["Prefabs/Projectiles/CommandoGrenadeProjectile"] = new(Grenade),
        ["Prefabs/ProjectileGhosts/GrandparentMiniBoulderGhost"] = new(() => Ghost("GrandparentMiniBoulderGhost", 1.2f)),
        ["Prefabs/NetworkedObjects/SurvivorPod"] = new(() => GameHost.NewPrefab("SurvivorPod")),
        ["Prefabs/Effects/ShrineUseEffect"] = new(ShrineUseEffect),
        ["Prefabs/Crosshair/StandardCrosshair"] = new(() => GameHost.NewPrefab("StandardCrosshair")),
        ["Shaders/Deferred/HGStandard"] = new(() => Shader.Find("HGStandard")),
    };

    /// <summary>
    /// Only the paths listed above give anything here, each a bare object built in this stub rather
    /// than the game's asset. Any other path gives null.
    /// </summary>
    public static T Load<T>(string path) where T : Object => resources.TryGetValue(path, out var asset) ? asset.Value as T : null;

    internal static string PathOf(string name) => resources.Keys.FirstOrDefault(k => k.EndsWith("/" + name));

    static GameObject Ghost(string name, float size)
    {
        GameObject ghost = GameHost.NewPrefab(name);
        ghost.AddComponent<ProjectileGhostController>();
        ghost.AddComponent<MeshRenderer>();
        ghost.transform.localScale = Vector3.one * size;
        return ghost;
    }

    static GameObject Grenade()
    {
        GameObject grenade = GameHost.NewPrefab("CommandoGrenadeProjectile");
        grenade.layer = 13;
        grenade.AddComponent<ProjectileController>().ghostPrefab = Ghost("CommandoGrenadeGhost", 0.5f);
        grenade.AddComponent<ProjectileDamage>();
        grenade.AddComponent<TeamFilter>();
        grenade.AddComponent<ProjectileSimple>();
        grenade.AddComponent<ProjectileImpactExplosion>();
        grenade.AddComponent<Rigidbody>();
        grenade.AddComponent<SphereCollider>();
        grenade.AddComponent<ApplyTorqueOnStart>();
        return grenade;
    }

    static GameObject ShrineUseEffect()
    {
        GameObject effect = GameHost.NewPrefab("ShrineUseEffect");
        effect.AddComponent<EffectComponent>();
        effect.AddComponent<DestroyOnTimer>().duration = 2f;
        return effect;
    }
}
