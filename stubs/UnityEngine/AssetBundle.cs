// Stand-in for the Unity engine: asset bundles in the placeholder text format, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine;

// Lines: `object NAME [locator]`, indented `child NAME [x y z] [scale x y z] [renderer]`, `texture NAME`, `text NAME`..`end`.
public sealed class AssetBundle : Object
{
    readonly Dictionary<string, Object> assets = new();
    readonly Dictionary<string, Sprite> sprites = new();

    public static AssetBundle LoadFromFile(string path)
    {
        if (!File.Exists(path))
            return null;
        var bundle = new AssetBundle { name = Path.GetFileName(path) };
        var stack = new List<GameObject>();
        var located = new List<GameObject>();
        string textName = null, text = null;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int depth = (line.Length - line.TrimStart(' ').Length) / 2;
            if (textName != null)
            {
                if (line.Trim() == "end")
                    (bundle.assets[textName], textName) = (new TextAsset(text) { name = textName }, null);
                else
                    text = text == null ? line : text + "\n" + line;
            }
            else if (w.Length < 2 || w[0].StartsWith("#"))
                continue;
            else if (w[0] == "object")
            {
                var root = new GameObject(w[1], false) { isPrefab = true };
                bundle.assets[w[1]] = root;
                stack = new List<GameObject> { root };
                if (Array.IndexOf(w, "locator") > 0)
                    located.Add(root);
            }
            else if (w[0] == "child" && depth >= 1 && depth <= stack.Count)
            {
                var child = new GameObject(w[1], false) { isPrefab = true };
                child.transform.SetParent(stack[depth - 1].transform, false);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(child);
                if (w.Length >= 5 && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    child.transform.localPosition = Vector(w, 2);
                int scale = Array.IndexOf(w, "scale");
                if (scale > 0)
                    child.transform.localScale = Vector(w, scale + 1);
                if (Array.IndexOf(w, "renderer") > 0)
                    child.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            }
            else if (w[0] == "texture")
            {
                // Each texture is one white pixel, with a sprite under the same name, where a
                // built bundle keeps the stored pixels and its own sprite assets.
                var texture = new Texture2D(1, 1) { name = w[1] };
                texture.SetPixel(0, 0, Color.white);
                bundle.assets[w[1]] = texture;
                bundle.sprites[w[1]] = new Sprite { texture = texture, name = w[1] };
            }
            else if (w[0] == "text")
                (textName, text) = (w[1], null);
        }
        foreach (GameObject root in located)
        {
            var pairs = new List<RoR2.ChildLocator.NameTransformPair>();
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                if (t != root.transform)
                    pairs.Add(new RoR2.ChildLocator.NameTransformPair { name = t.name, transform = t });
            root.AddComponent<RoR2.ChildLocator>().transformPairs = pairs.ToArray();
        }
        return bundle;
    }

    static Vector3 Vector(string[] w, int at) =>
        new Vector3(float.Parse(w[at], CultureInfo.InvariantCulture), float.Parse(w[at + 1], CultureInfo.InvariantCulture), float.Parse(w[at + 2], CultureInfo.InvariantCulture));

    public bool Contains(string name) => assets.ContainsKey(name);

    /// <summary>
    /// Only the exact asset name finds an asset here; Unity's LoadAsset also accepts the asset's
    /// path inside the bundle.
    /// </summary>
    public T LoadAsset<T>(string name) where T : Object =>
        !assets.TryGetValue(name, out Object asset) ? null : asset as T ?? (sprites.TryGetValue(name, out Sprite s) ? s as T : null);
}
