/*
 * Finds the stand's lock-on target on demand. A BullseyeSearch runs from the body's aim ray and
 * keeps only enemy-team hurt boxes, sorted by distance, so the first result is the nearest.
 * StandRush calls it once as its state starts.
 */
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
            // Without an input bank, the search starts at the body's core and runs along its
            // transform's forward direction.
            Ray aim = self.inputBank ? self.inputBank.GetAimRay() : new Ray(self.corePosition, transform.forward);
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(self.teamComponent ? self.teamComponent.teamIndex : TeamIndex.None),
                searchOrigin = aim.origin,
                searchDirection = aim.direction,
                maxDistanceFilter = maxTrackingDistance,
                maxAngleFilter = 90f,
                sortMode = BullseyeSearch.SortMode.Distance
            };
            search.RefreshCandidates();
            foreach (HurtBox box in search.GetResults())
                return box;
            return null;
        }
    }
}
