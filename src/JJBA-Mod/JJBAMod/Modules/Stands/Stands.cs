using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // How a body's stand looks, where it hovers and what it can pay.
    public class StandDefinition
    {
        public string standNameToken;
        public Color color;
        public GameObject standModelPrefab;
        public float modelScale, actionModelScale, standoffFromTarget, maxGauge;
        public Vector3 standOffset, hitboxCenter, hitboxSize;
    }

    public static class Stands
    {
        // The stand itself is made on each live body (StandUser.Awake), never on the prefab.
        public static void AddStandUser(GameObject bodyPrefab, string bodyName, StandDefinition definition) =>
            bodyPrefab.AddComponent<StandUser>().definition = definition;
    }
}
