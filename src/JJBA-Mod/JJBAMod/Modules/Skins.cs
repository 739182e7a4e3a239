/*
 * Creates a SkinDef for a model root with an icon and renderer settings. The renderer array is
 * cloned, so later changes to the caller's array do not reach the skin.
 */
using RoR2;
using UnityEngine;

namespace JJBAMod.Modules
{
    internal static class Skins
    {
        internal static SkinDef CreateSkinDef(string name, Sprite icon, CharacterModel.RendererInfo[] rendererInfos, GameObject root)
        {
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = name;
            skin.icon = icon;
            skin.rootObject = root;
            skin.rendererInfos = (CharacterModel.RendererInfo[])rendererInfos.Clone();
            return skin;
        }
    }
}
