using JJBAMod.Modules.Stands;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    /// <summary>M4 — the Stand's rush.</summary>
    public class PucciRush : StandRush
    {
        protected override int Hits => 12;
        protected override float HitDamageCoefficient => 0.7f;
        protected override float FinisherDamageCoefficient => 5f;
        protected override float StandCost => 30f;
        protected override string StartSound => "Play_Pucci_Rush";
        protected override string FinishSound => "Play_Pucci_RushFinish";
        protected override string[] SwingSounds => PucciSounds.standPunchSwings;
        protected override RoR2.NetworkSoundEventDef[] HitSounds => PucciAssets.standPunchHitSoundEvents;
    }
}
