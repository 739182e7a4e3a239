// Stand-in for Risk of Rain 2: effects (their data, components, defs and spawning), plain, for this mod's code to run.
using UnityEngine;

namespace RoR2
{
    public class EffectData
    {
        public Vector3 origin, start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public GameObject rootObject;

        public EffectData Clone() => (EffectData)MemberwiseClone();
    }

    // On an effect prefab: the data it was spawned with, and its sound, played where it spawns.
    public class EffectComponent : MonoBehaviour
    {
        public EffectData effectData;
        public bool applyScale;
        public string soundName;

        void Start()
        {
            if (!string.IsNullOrEmpty(soundName))
                Util.PlaySound(soundName, gameObject);
        }
    }

    public class VFXAttributes : MonoBehaviour
    {
        public bool DoNotPool;
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        float age;

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age >= duration)
                Destroy(gameObject);
        }
    }

    public class EffectDef
    {
        public GameObject prefab;

        public EffectDef(GameObject prefab) => this.prefab = prefab;
    }

    public static class EffectManager
    {
        // A live copy of the prefab at the data's origin and rotation, scaled when its EffectComponent says so,
        // holding a copy of the data before its Start.
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab || effectData == null)
                return;
            GameObject effect = Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            EffectComponent component = effect.GetComponent<EffectComponent>();
            if (!component)
                return;
            component.effectData = effectData.Clone();
            if (component.applyScale)
                effect.transform.localScale = Vector3.one * effectData.scale;
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) =>
            SpawnEffect(effectPrefab, new EffectData { origin = position, rotation = rotation }, transmit);

        public static void SimpleImpactEffect(GameObject effectPrefab, Vector3 hitPos, Vector3 normal, bool transmit) =>
            SpawnEffect(effectPrefab, new EffectData { origin = hitPos, rotation = Util.QuaternionSafeLookRotation(normal) }, transmit);

        // At the named child of the body's model (its ChildLocator), else at the body.
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            if (!obj)
                return;
            ModelLocator locator = obj.GetComponent<ModelLocator>();
            ChildLocator children = locator && locator.modelTransform ? locator.modelTransform.GetComponent<ChildLocator>() : null;
            Transform muzzle = children ? children.FindChild(muzzleName) : null;
            Transform at = muzzle ? muzzle : obj.transform;
            SpawnEffect(effectPrefab, new EffectData { origin = at.position, rotation = at.rotation, rootObject = obj }, transmit);
        }
    }
}
