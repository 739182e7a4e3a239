/*
 * Finds asset bundles across registered folders and caches each one by full path, so a later
 * folder registration can take priority without loading a file twice. It also prepares game assets
 * for the survivors: crosshairs and projectiles are fetched by their legacy resource paths, model
 * renderers are switched to the game's HGStandard shader, and projectile ghosts get the components
 * the game expects. LoadAssetBundle walks the folders from the newest registration to the oldest
 * and returns the first bundle it finds or can load.
 */
using R2API;
using RoR2;
using RoR2.Projectile;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JJBAMod.Modules
{
    internal static class Asset
    {
        private static readonly List<string> folders = new List<string>();
        private static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        // The folder registered last is searched first.
        internal static void AddBundleFolder(string directory)
        {
            // Removing before inserting keeps one copy of each folder and moves a re-added one to
            // the front: adding A, then B, then A gives [A, B].
            folders.Remove(directory);
            folders.Insert(0, directory);
        }

        internal static AssetBundle LoadAssetBundle(string name)
        {
            foreach (string folder in folders)
            {
                string path = Path.GetFullPath(Path.Combine(folder, name));
                // The cache is checked before the disk, so a bundle already loaded from this path
                // is returned even if the file has since gone.
                if (bundles.TryGetValue(path, out AssetBundle bundle)) return bundle;
                if (!File.Exists(path)) continue;
                bundle = AssetBundle.LoadFromFile(path);
                // A file that fails to load is not cached, so the next folder is tried and a later
                // call tries this file again.
                if (!bundle) continue;
                bundles[path] = bundle;
                return bundle;
            }
            Log.Warning("no asset bundle " + name + " in the registered folders");
            return null;
        }

        internal static GameObject LoadCrosshair(string name) => LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + name + "Crosshair");

        internal static void ConvertAllRenderersToHopooShader(GameObject model)
        {
            Shader hopoo = LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard");
            // With no model or no HGStandard shader, nothing is changed.
            if (!model || !hopoo) return;
            foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>())
            {
                // The shader is set on the shared material asset, so every renderer using that
                // material changes with it.
                if (renderer.sharedMaterial) renderer.sharedMaterial.shader = hopoo;
            }
        }

        internal static GameObject CloneProjectilePrefab(string gameProjectileName, string newName)
        {
            return PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/" + gameProjectileName), newName, true);
        }

        internal static GameObject CreateProjectileGhostPrefab(AssetBundle bundle, string name)
        {
            GameObject ghost = bundle.LoadAsset<GameObject>(name);
            if (!ghost) return null;
            // Components are added only when missing, so a ghost that already has them keeps their
            // settings.
            if (!ghost.GetComponent<ProjectileGhostController>()) ghost.AddComponent<ProjectileGhostController>();
            if (!ghost.GetComponent<VFXAttributes>()) ghost.AddComponent<VFXAttributes>();
            ConvertAllRenderersToHopooShader(ghost);
            return ghost;
        }
    }
}
