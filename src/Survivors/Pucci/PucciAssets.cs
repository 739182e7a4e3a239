/*
 * Builds and registers the survivor's shared content from the given asset bundle: network sound
 * events for hits, the three stand display models, a reserved modded damage type, four buffs, the
 * cutscene camera track and two projectiles. Init stores the bundle in a static field that Icon,
 * CreateDisc and CreateRock read, so none of them works before Init has stored it. The steps
 * follow their dependencies. The sound events come before the disc that plays discHitSoundEvent.
 * The damage type comes before the disc that carries it. PucciFX.Init runs before the rock that
 * uses its impact effect and decoration. The disc is built before the rock that is cloned from it.
 */
using JJBAMod.Modules;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace JJBAMod.Survivors.Pucci
{
    public static class PucciAssets
    {
        // Thrown disc projectile
        public static GameObject discProjectilePrefab;

        // Punch hit impact sounds
        public static NetworkSoundEventDef[] standPunchHitSoundEvents;

        public static NetworkSoundEventDef pucciPunchHitSoundEvent;

        public static NetworkSoundEventDef discHitSoundEvent;

        // Modded damage type carried by the disc projectile.
        public static DamageAPI.ModdedDamageType discDamageType;

        // Stacking buffs.
        public static BuffDef stageBuff;
        public static BuffDef soulsBuff;
        public static BuffDef accelerationBuff;

        public static BuffDef resetUsedBuff;  // hidden tracker

        // Cosmetic source model per stand. Index 0 = White Snake, 1 = C-Moon, 2 = Made in Heaven.
        // Scale 1.35x applied at load to Made in Heaven.
        public static GameObject[] standModels = new GameObject[3];

        // Exploding sphere rock projectile.
        public static GameObject rockProjectilePrefab;

        private static AssetBundle _assetBundle;

        /// <summary>
        /// This is a read-through to PucciFX, evaluated on each access, so it returns whatever
        /// PucciFX.hallucination holds at that moment.
        /// </summary>
        public static GameObject hallucinationEffect => PucciFX.hallucination;

        public static void Init(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;

            // One network sound event per punch hit sound.
            standPunchHitSoundEvents = new NetworkSoundEventDef[PucciSounds.standPunchHits.Length];
            for (int i = 0; i < standPunchHitSoundEvents.Length; i++)
            {
                standPunchHitSoundEvents[i] = Content.CreateAndAddNetworkSoundEventDef(PucciSounds.standPunchHits[i]);
            }

            pucciPunchHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(PucciSounds.pucciPunchHit);

            discHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(PucciSounds.discHit);

            // Stand models (per-tier).
            string[] modelNames = new[] { "mdlWhiteSnake", "mdlCMoon", "mdlMadeInHeaven" };
            for (int i = 0; i < modelNames.Length; i++)
            {
                standModels[i] = _assetBundle.LoadAsset<GameObject>(modelNames[i]);
                // A model missing from the bundle leaves a null slot in standModels and skips both
                // shader conversion and scaling.
                if (!standModels[i]) continue;
                Modules.Asset.ConvertAllRenderersToHopooShader(standModels[i]);

                // MiH gets the heavier 1.35x load-time scaling (kept off the other tiers).
                if (i == 2)
                {
                    // Only direct children of the root are scaled, and both their size and their
                    // position grow, so the layout enlarges about the root origin while the root
                    // itself is untouched. For example, a child at (0, 1, 0) with scale 1 ends at
                    // (0, 1.35, 0) with scale 1.35. The loaded asset is changed in place, so each
                    // further Init call multiplies again: 1.35 × 1.35 ≈ 1.82.
                    foreach (Transform child in standModels[i].transform)
                    {
                        child.localScale *= 1.35f;
                        child.localPosition *= 1.35f;
                    }
                }
            }

            // Register the damage type before the projectile that references it is created.
            discDamageType = DamageAPI.ReserveDamageType();

            stageBuff = Content.CreateAndAddBuff("bdPucciStage", Icon("texPucciCMoon"), new Color(0.6f, 0.95f, 0.6f), true, false);

            soulsBuff = Content.CreateAndAddBuff("bdPucciSouls", Icon("texPucciPassive"), new Color(0.85f, 0.85f, 1.0f), true, false);

            accelerationBuff = Content.CreateAndAddBuff("bdPucciAcceleration", Icon("texPucciMadeInHeaven"), new Color(0.9f, 0.95f, 1.0f), true, false);

            // Hidden from HUD.
            resetUsedBuff = Content.CreateAndAddBuff("bdPucciResetUsed", Icon("texPucciMadeInHeaven"), Color.gray, false, false);
            resetUsedBuff.isHidden = true;

            // Ultimate camera track.
            SkillStates.PucciCutscene.track = Modules.Stands.StandCinematic.LoadTrack(
                _assetBundle.LoadAsset<TextAsset>("PucciUltimateCamera"));

            PucciFX.Init();

            // Disc first, rock last - the rock is cloned from the disc prefab.
            CreateDisc();
            // The rock is built and registered separately in CreateRock, which itself returns
            // early when the disc is missing.
            if (discProjectilePrefab)
                Content.AddProjectilePrefab(discProjectilePrefab);

            CreateRock();
        }

        /// <summary>
        /// The method falls back to the shared passive icon when the named sprite is absent. If
        /// that icon is missing too, it returns null.
        /// </summary>
        private static Sprite Icon(string name)
        {
            Sprite sprite = _assetBundle.LoadAsset<Sprite>(name);
            if (!sprite) sprite = _assetBundle.LoadAsset<Sprite>("texPassiveIcon"); // fallback
            return sprite;
        }

        private static void CreateDisc()
        {
            discProjectilePrefab = Asset.CloneProjectilePrefab("CommandoGrenadeProjectile", "PucciDiscProjectile");

            // Removing the grenade's explosion and its start-up torque leaves a plain body. Hits
            // are then handled by the single-target impact added below, which also ends the disc
            // on world contact or when it is no longer alive.
            UnityEngine.Object.DestroyImmediate(discProjectilePrefab.GetComponent<ProjectileImpactExplosion>());

            var arm = discProjectilePrefab.GetComponent<RoR2.ApplyTorqueOnStart>();
            if (arm) UnityEngine.Object.DestroyImmediate(arm);

            ProjectileSingleTargetImpact impact = discProjectilePrefab.AddComponent<ProjectileSingleTargetImpact>();
            impact.destroyOnWorld = true;
            impact.destroyWhenNotAlive = true;
            impact.impactEffect = SharedEffects.punchHitImpactEffect;
            impact.enemyHitSound = discHitSoundEvent;

            Rigidbody rb = discProjectilePrefab.GetComponent<Rigidbody>();
            if (rb)
            {
                // No gravity keeps the disc on a straight line, and frozen rotation stops
                // collisions from turning it. Continuous dynamic detection stops the small, fast
                // collider from passing through thin geometry between physics steps.
                rb.useGravity = false;
                rb.freezeRotation = true;
                rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }

            SphereCollider col = discProjectilePrefab.GetComponent<SphereCollider>();
            if (col) col.radius = 0.25f;

            ProjectileSimple simple = discProjectilePrefab.GetComponent<ProjectileSimple>();
            if (!simple) simple = discProjectilePrefab.AddComponent<ProjectileSimple>();
            // With updateAfterFiring set, the forward speed keeps being applied after launch, and
            // the 1.5 s lifetime bounds the range to about 1.5 × discSpeed units.
            simple.desiredForwardSpeed = PucciStaticValues.discSpeed;
            simple.updateAfterFiring = true;
            simple.lifetime = 1.5f;

            discProjectilePrefab.AddComponent<KnifeCollisionGuard>();

            // Every hit from this projectile carries discDamageType, which is why Init reserves
            // the type before CreateDisc runs.
            discProjectilePrefab.AddComponent<DamageAPI.ModdedDamageTypeHolderComponent>().Add(discDamageType);

            ProjectileController pc = discProjectilePrefab.GetComponent<ProjectileController>();
            // ProjectileController is used without a null check, so the cloned grenade must carry
            // one. The empty start sound drops the launch sound.
            pc.startSound = "";
            pc.procCoefficient = 1f;

            // Visible 3D mesh ghost, if present in the bundle.
            var ghost = _assetBundle.LoadAsset<GameObject>("PucciDiscGhost");
            // Without the ghost asset, pc.ghostPrefab keeps whatever the clone came with.
            if (ghost != null)
            {
                GameObject ghostPrefab = Asset.CreateProjectileGhostPrefab(_assetBundle, "PucciDiscGhost");

                // 2x uniform scale.
                ghostPrefab.transform.localScale = Vector3.one * 2f;

                ghostPrefab.AddComponent<Spin>();
                pc.ghostPrefab = ghostPrefab;
            }
        }

        // Clones the disc prefab into an exploding rock. Runs after CreateDisc.
        private static void CreateRock()
        {
            if (!discProjectilePrefab) return;

            // The clone keeps everything set on the disc, including gravity off, frozen rotation,
            // the collision guard and the discDamageType holder, so rock hits carry that damage
            // type too.
            rockProjectilePrefab = PrefabAPI.InstantiateClone(discProjectilePrefab, "PucciRockProjectile", true);

            // The single-target impact is swapped for an area explosion, so one rock damages
            // everything within rockBlastRadius.
            UnityEngine.Object.DestroyImmediate(rockProjectilePrefab.GetComponent<ProjectileSingleTargetImpact>());

            ProjectileImpactExplosion explosion = rockProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = PucciStaticValues.rockBlastRadius;
            explosion.blastDamageCoefficient = 1f;
            explosion.blastProcCoefficient = 1f;
            explosion.destroyOnEnemy = true;
            explosion.destroyOnWorld = true;
            explosion.lifetime = 5f;
            // With timerAfterImpact false, a hit detonates at once instead of starting a
            // countdown, and falloff None gives full damage across the whole radius.
            explosion.timerAfterImpact = false;
            explosion.falloffModel = BlastAttack.FalloffModel.None;
            explosion.impactEffect = PucciFX.cMoonRockImpact;

            SphereCollider col = rockProjectilePrefab.GetComponent<SphereCollider>();
            if (col) col.radius = 0.8f;

            ProjectileSimple simple = rockProjectilePrefab.GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.desiredForwardSpeed = PucciStaticValues.rockSpeed;
                // Outlives the explosion's own timer, so a rock that hits nothing still bursts.
                simple.lifetime = explosion.lifetime + 1f;
            }

            ProjectileController pc = rockProjectilePrefab.GetComponent<ProjectileController>();
            // The ghost lookup tries the legacy resources path first, then the Addressables key,
            // and discards any exception from the second. If both fail, the rock keeps the ghost
            // it inherited from the disc.
            GameObject sphereGhost = LegacyResourcesAPI.Load<GameObject>("Prefabs/ProjectileGhosts/GrandparentMiniBoulderGhost");
            if (!sphereGhost)
            {
                try
                {
                    sphereGhost = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Grandparent/GrandparentMiniBoulderGhost.prefab").WaitForCompletion();
                }
                catch (System.Exception) { }
            }

            if (sphereGhost)
            {
                // Working on a copy keeps the 1.6× scale and the decoration off the shared boulder
                // ghost, and passing false skips network registration for the copy.
                GameObject sphereCopy = PrefabAPI.InstantiateClone(sphereGhost, "PucciRockGhost", false);
                sphereCopy.transform.localScale *= 1.6f;

                PucciFX.DecorateRock(sphereCopy);

                pc.ghostPrefab = sphereCopy;
            }

            Content.AddProjectilePrefab(rockProjectilePrefab);
        }

        // 3 rotations/sec spin, applied to the first child only so the root keeps its axis.
        public class Spin : MonoBehaviour
        {
            /// <summary>
            /// Multiplying by Time.deltaTime keeps the spin rate the same at any frame rate, and
            /// with no children the method does nothing.
            /// </summary>
            private void Update()
            {
                if (transform.childCount > 0)
                {
                    transform.GetChild(0).Rotate(0f, 1080f * Time.deltaTime, 0f, Space.Self);
                }
            }
        }
    }
}
