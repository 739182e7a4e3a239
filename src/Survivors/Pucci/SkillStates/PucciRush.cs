/*
 * Configures the shared StandRush state with Pucci's hit count, damage coefficients, stand cost
 * and sounds; the rush logic itself lives in the base class.
 */
using JJBAMod.Modules.Stands;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    /// <summary>M4 — the Stand's rush.</summary>
    public class PucciRush : StandRush
    {
        protected override int Hits => PucciStaticValues.rushHits;
        protected override float HitDamageCoefficient => PucciStaticValues.rushHitDamageCoefficient;
        protected override float FinisherDamageCoefficient => PucciStaticValues.rushFinisherDamageCoefficient;
        protected override float StandCost => PucciStaticValues.rushStandCost;
        protected override string StartSound => PucciSounds.rushStart;
        protected override string FinishSound => PucciSounds.rushFinish;
        protected override string[] SwingSounds => PucciSounds.standPunchSwings;
        protected override RoR2.NetworkSoundEventDef[] HitSounds => PucciAssets.standPunchHitSoundEvents;
    }
}
