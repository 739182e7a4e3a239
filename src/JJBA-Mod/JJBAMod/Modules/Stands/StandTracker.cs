using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // The stand's lock-on: the nearest living enemy within maxTrackingDistance in front of the aim
    // (within 90 degrees of the aim direction).
    public class StandTracker : MonoBehaviour
    {
        public float maxTrackingDistance = 20f;

        public static StandTracker Of(GameObject gameObject) => gameObject ? gameObject.GetComponent<StandTracker>() : null;

        public HurtBox GetTrackingTarget()
        {
            CharacterBody self = GetComponent<CharacterBody>();
            if (!self)
                return null;
            Ray aim = self.inputBank ? self.inputBank.GetAimRay() : new Ray(self.corePosition, transform.forward);
            TeamIndex team = self.teamComponent ? self.teamComponent.teamIndex : TeamIndex.None;
            HurtBox best = null;
            float bestDistance = maxTrackingDistance * maxTrackingDistance;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                HurtBox box = body ? body.mainHurtBox : null;
                if (!box || body == self || !body.healthComponent || !body.healthComponent.alive
                    || (body.teamComponent && body.teamComponent.teamIndex == team))
                    continue;
                Vector3 offset = box.transform.position - aim.origin;
                float distance = offset.sqrMagnitude;
                if (distance <= bestDistance && Vector3.Dot(offset, aim.direction) >= 0f)
                {
                    best = box;
                    bestDistance = distance;
                }
            }
            return best;
        }
    }
}
