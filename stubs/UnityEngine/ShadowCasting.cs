// Stand-in for the Unity engine: shadow casting modes, plain, for this mod's code to run.
namespace UnityEngine.Rendering;

public enum ShadowCastingMode
{
    Off, On
}
