// Stand-in for Risk of Rain 2: the game's resources this mod loads by path or by address, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Projectile;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public class ApplyTorqueOnStart : MonoBehaviour
    {
    }

    public static class LegacyResourcesAPI
    {
        // Each built once, as a prefab, when first loaded.
        static readonly Dictionary<string, Lazy<Object>> resources = new Dictionary<string, Lazy<Object>>
        {
            ["Prefabs/Projectiles/CommandoGrenadeProjectile"] = new Lazy<Object>(Grenade),
            ["Prefabs/ProjectileGhosts/GrandparentMiniBoulderGhost"] = new Lazy<Object>(() => Ghost("GrandparentMiniBoulderGhost", 1.2f)),
            ["Prefabs/NetworkedObjects/SurvivorPod"] = new Lazy<Object>(() => Prefab("SurvivorPod")),
            ["Prefabs/Effects/ShrineUseEffect"] = new Lazy<Object>(ShrineUseEffect),
            ["Prefabs/Crosshair/StandardCrosshair"] = new Lazy<Object>(() => Prefab("StandardCrosshair")),
            ["Shaders/Deferred/HGStandard"] = new Lazy<Object>(() => Shader.Find("HGStandard")),
        };

        public static T Load<T>(string path) where T : Object => resources.TryGetValue(path, out var asset) ? asset.Value as T : null;

        internal static string PathOf(string name) => resources.Keys.FirstOrDefault(k => k.EndsWith("/" + name));

        static GameObject Prefab(string name) => new GameObject(name, false) { isPrefab = true };

        static GameObject Ghost(string name, float size)
        {
            GameObject ghost = Prefab(name);
            ghost.AddComponent<ProjectileGhostController>();
            ghost.AddComponent<MeshRenderer>();
            ghost.transform.localScale = Vector3.one * size;
            return ghost;
        }

        static GameObject Grenade()
        {
            GameObject grenade = Prefab("CommandoGrenadeProjectile");
            grenade.layer = 13;
            grenade.AddComponent<ProjectileController>().ghostPrefab = Ghost("CommandoGrenadeGhost", 0.5f);
            grenade.AddComponent<ProjectileDamage>();
            grenade.AddComponent<TeamFilter>();
            grenade.AddComponent<ProjectileSimple>().desiredForwardSpeed = 40f;
            ProjectileImpactExplosion explosion = grenade.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = 7f;
            explosion.destroyOnWorld = true;
            grenade.AddComponent<Rigidbody>();
            grenade.AddComponent<SphereCollider>();
            grenade.AddComponent<ApplyTorqueOnStart>();
            return grenade;
        }

        static GameObject ShrineUseEffect()
        {
            GameObject effect = Prefab("ShrineUseEffect");
            effect.AddComponent<EffectComponent>();
            effect.AddComponent<DestroyOnTimer>().duration = 2f;
            return effect;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T>
    {
        internal T result;

        public T WaitForCompletion() => result;
    }

    public static class Addressables
    {
        // "RoR2/Base/X/Thing.prefab" names the resource ".../Thing"; unknown, null.
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            string path = RoR2.LegacyResourcesAPI.PathOf(System.IO.Path.GetFileNameWithoutExtension(key.ToString()));
            return new AsyncOperationHandle<T> { result = path == null ? null : RoR2.LegacyResourcesAPI.Load<T>(path) };
        }
    }
}
