// Stand-in for the Unity engine: renderers, materials, textures, lights, cameras, animators and the GUI, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine;

public class Renderer : Component
{
    public bool enabled = true, receiveShadows = true;
    public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
    public Material sharedMaterial;
    Material instance;

    // The renderer's own copy of its material, made on first use.
    public Material material
    {
        get => sharedMaterial && sharedMaterial != instance ? sharedMaterial = instance = Object.Instantiate(sharedMaterial) : sharedMaterial;
        set => sharedMaterial = instance = value;
    }

    internal override void OnCopied() => instance = null;
}

public class MeshRenderer : Renderer
{
}

public class SkinnedMeshRenderer : Renderer
{
}

public enum LineAlignment
{
    View
}

public enum LineTextureMode
{
    Stretch, Tile
}

public class LineRenderer : Renderer
{
    Vector3[] positions = new Vector3[2];

    public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
    public Color startColor = Color.white, endColor = Color.white;
    public bool loop, useWorldSpace = true;
    public LineAlignment alignment;
    public LineTextureMode textureMode;
    public int numCapVertices;

    public int positionCount
    {
        get => positions.Length;
        set => Array.Resize(ref positions, value);
    }

    public void SetPosition(int index, Vector3 position) => positions[index] = position;
    public void SetPositions(Vector3[] values) => Array.Copy(values, positions, Math.Min(values.Length, positions.Length));
}

public sealed class Shader : Object
{
    static readonly Dictionary<string, Shader> shaders = new();

    /// <summary>
    /// Any name gives a shader here, made and kept on first ask; Unity's Find gives null for a
    /// shader it can't find.
    /// </summary>
    public static Shader Find(string name) => shaders.TryGetValue(name, out Shader s) ? s : shaders[name] = new Shader { name = name };
}

public class Material : Object
{
    public Shader shader;
    public Color color = Color.white;
    public Texture mainTexture;
    public Vector2 mainTextureScale = Vector2.one;
    public int renderQueue = 2000;

    public Material(Shader shader) => (this.shader, name) = (shader, shader ? shader.name : "");
}

public enum TextureFormat
{
    RGB24, RGBA32
}

public enum TextureWrapMode
{
    Repeat, Clamp
}

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
    public TextureWrapMode wrapMode;
}

public class Texture2D : Texture
{
    readonly Color[] pixels;

    /// <summary>
    /// The format and mip chain are ignored in this stub, unlike Unity, which sets up the texture's
    /// storage from them.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true) =>
        (this.width, this.height, pixels) = (width, height, new Color[width * height]);

    public void SetPixel(int x, int y, Color color) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)] = color;
    public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));

    /// <summary>
    /// Empty here, so pixels count as soon as they're set; Unity needs Apply to upload them to the
    /// GPU.
    /// </summary>
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
    {
    }
}

public sealed class Sprite : Object
{
    public Texture2D texture { get; internal set; }
}

public class TextAsset : Object
{
    public string text { get; }

    public TextAsset(string text) => this.text = text;
}

public enum LightType
{
    Directional, Point
}

public enum LightShadows
{
    None, Soft
}

public class Light : Behaviour
{
    public LightType type = LightType.Point;
    public Color color = Color.white;
    public float range = 10f, intensity = 1f;
    public LightShadows shadows;
}

public class Camera : Behaviour
{
    public float farClipPlane = 1000f;

    public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.gameObject.tag == "MainCamera");
}

public static class RenderSettings
{
    public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f), fogColor = Color.gray;
}

public static class Screen
{
    /// <summary>
    /// Fixed here, unlike Unity, which gives the real screen size.
    /// </summary>
    public static int width => 1920;
    public static int height => 1080;
}

// What was drawn this frame, a line each, for the host to read.
public static class GUI
{
    public static Color color = Color.white;
    public static int depth;
    public static readonly List<string> drawnThisFrame = new();

    internal static void BeginFrame()
    {
        drawnThisFrame.Clear();
        (color, depth) = (Color.white, 0);
    }

    public static void DrawTexture(Rect position, Texture image) =>
        drawnThisFrame.Add(FormattableString.Invariant($"texture {image.name} alpha {color.a:0.00}"));

    public static void Label(Rect position, string text) => drawnThisFrame.Add(text);
}

// Layers are numbered by name as first asked.
public class Animator : Behaviour
{
    readonly Dictionary<int, string> states = new();
    readonly Dictionary<string, float> floats = new();
    readonly List<string> layers = new List<string> { "Base Layer" };

    public void Play(string stateName, int layer = -1) => states[Math.Max(layer, 0)] = stateName;
    public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1) => Play(stateName, layer);
    public void SetFloat(string name, float value) => floats[name] = value;

    public int GetLayerIndex(string layerName)
    {
        // An unknown name gets the next index here; Unity gives -1 for it.
        if (!layers.Contains(layerName))
            layers.Add(layerName);
        return layers.IndexOf(layerName);
    }

    // Stand-in only: the state last played on the layer, or null.
    public string GetCurrentState(int layer) => states.TryGetValue(layer, out string state) ? state : null;
}
