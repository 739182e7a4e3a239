// Stand-in for Risk of Rain 2: the game's helpers (sounds, rotations, rays, teleports), plain, for this mod's code to run.
using UnityEngine;

namespace RoR2;

public static class Util
{
    public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);

    public static Quaternion QuaternionSafeLookRotation(Vector3 forward) =>
        forward.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(forward) : Quaternion.identity;

    // A raycast that passes through the body's own colliders.
    public static bool CharacterRaycast(GameObject bodyObject, Ray ray, out RaycastHit hitInfo, float maxDistance, LayerMask layerMask,
        QueryTriggerInteraction queryTriggerInteraction)
    {
        Vector3 origin = ray.origin;
        for (int i = 0; i < 16 && maxDistance > 0f; i++)
        {
            if (!Physics.Raycast(origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction))
                return false;
            if (!OnBody(hitInfo.collider ? hitInfo.collider.transform : null, bodyObject))
                return true;
            float step = hitInfo.distance + 0.01f;
            origin += ray.direction * step;
            maxDistance -= step;
        }
        hitInfo = default;
        return false;
    }

    static bool OnBody(Transform t, GameObject body) => body && t && (t.gameObject == body || OnBody(t.parent, body));
}

public static class TeleportHelper
{
    /// <summary>
    /// forceOutOfVehicle is ignored and only the transform moves; the game's version also moves the
    /// character motor and handles vehicle seats.
    /// </summary>
    public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition, bool forceOutOfVehicle)
    {
        if (body)
            body.transform.position = targetFootPosition;
    }
}
