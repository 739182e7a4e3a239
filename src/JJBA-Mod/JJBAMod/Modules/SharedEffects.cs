using UnityEngine;

namespace JJBAMod.Modules
{
    // Effects and sound banks the survivors share.
    internal static class SharedEffects
    {
        internal static GameObject punchHitImpactEffect;
        internal static GameObject punchSwingEffect;

        // The game's banks whose sounds the survivors play (a body's SoundbankLoader loads them).
        internal static readonly string[] vanillaSoundbanks = { "Char_Commando", "Char_Merc", "Char_Bandit2", "Char_Engi" };

        internal static void Init()
        {
            punchHitImpactEffect = FX.NewEffect("JJBAPunchHitImpact", 1f);
            punchSwingEffect = FX.NewEffect("JJBAPunchSwing", 0.5f);
            Content.CreateAndAddEffectDef(punchHitImpactEffect);
            Content.CreateAndAddEffectDef(punchSwingEffect);
        }
    }
}
