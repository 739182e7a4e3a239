using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Characters
{
    // The body's values, copied into its CharacterBody.
    public class BodyInfo
    {
        public string bodyName, bodyNameToken, subtitleNameToken;
        public Texture characterPortrait;
        public Color bodyColor = Color.white;
        public float sortPosition = 100f;
        public GameObject crosshair, podPrefab;
        public float maxHealth = 100f, healthRegen = 1f, armor, damage = 12f, attackSpeed = 1f, crit = 1f, moveSpeed = 7f;
        public int jumpCount = 1;
        // the camera's place behind the body (the stand-in has no camera rig)
        public float cameraParamsVerticalOffset = 1.37f, cameraParamsDepth = -10f;
    }

    // A renderer of the model, named by its ChildLocator entry.
    public class CustomRendererInfo
    {
        public string childName;
        public Material material;
        public bool ignoreOverlays;
    }

    // The item display rules a survivor gives its model.
    public abstract class ItemDisplaysBase
    {
        public abstract void SetItemDisplays(CharacterModel characterModel);
    }
}
