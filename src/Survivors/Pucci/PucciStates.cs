/*
 * Passes seven skill state types from the imported namespace to Modules.Content.AddEntityState,
 * one call each, through a single static Init method.
 */
using JJBAMod.Survivors.Pucci.SkillStates;

namespace JJBAMod.Survivors.Pucci
{
    // Registers Pucci's entity states.
    public static class PucciStates
    {
        /// <summary>
        /// Takes no arguments and keeps no state, so each call repeats all seven AddEntityState
        /// calls.
        /// </summary>
        public static void Init()
        {
            Modules.Content.AddEntityState(typeof(PucciPunch));
            Modules.Content.AddEntityState(typeof(DiscThrow));
            Modules.Content.AddEntityState(typeof(PucciDash));
            Modules.Content.AddEntityState(typeof(PucciRush));

            Modules.Content.AddEntityState(typeof(PucciUltimate));
            Modules.Content.AddEntityState(typeof(PucciCutscene));
            Modules.Content.AddEntityState(typeof(PucciStandSpecial));
        }
    }
}
