// Stand-in for Risk of Rain 2: effects (their data, components, defs and spawning), plain, for this mod's code to run.
using UnityEngine;

namespace RoR2;

public class EffectData
{
    public Vector3 origin, start;
    public Quaternion rotation = Quaternion.identity;
    public float scale = 1f;

    internal EffectData Clone() => (EffectData)MemberwiseClone();
}

// On an effect prefab: the data it was spawned with, and its sound, played where it spawns.
public class EffectComponent : MonoBehaviour
{
    public EffectData effectData;
    public bool applyScale;
    public string soundName;

    void Start() => Util.PlaySound(soundName, gameObject);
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
        if ((age += Time.fixedDeltaTime) >= duration)
            Destroy(gameObject);
    }
}

public class EffectDef
{
    public EffectDef(GameObject prefab) { }
}

public static class EffectManager
{
    // A live copy at the data's place, scaled if its EffectComponent says so, holding a copy of the data.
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
        SimpleEffect(effectPrefab, hitPos, Util.QuaternionSafeLookRotation(normal), transmit);

    // At the named child of the body's model (its ChildLocator), else at the body.
    public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
    {
        if (!obj)
            return;
        ModelLocator locator = obj.GetComponent<ModelLocator>();
        ChildLocator children = locator && locator.modelTransform ? locator.modelTransform.GetComponent<ChildLocator>() : null;
        Transform muzzle = children ? children.FindChild(muzzleName) : null;
        Transform at = muzzle ? muzzle : obj.transform;
        SimpleEffect(effectPrefab, at.position, at.rotation, transmit);
    }
}
