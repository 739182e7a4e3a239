using RoR2.Projectile;
using UnityEngine;

namespace JJBAMod.Modules
{
    // Keeps a thrown projectile from colliding with the one who threw it.
    public class KnifeCollisionGuard : MonoBehaviour
    {
        private void Start()
        {
            ProjectileController controller = GetComponent<ProjectileController>();
            GameObject owner = controller ? controller.owner : null;
            if (!owner) return;
            foreach (Collider own in GetComponentsInChildren<Collider>())
                foreach (Collider theirs in owner.GetComponentsInChildren<Collider>())
                    Physics.IgnoreCollision(own, theirs);
        }
    }
}
