/*
 * holds the survivor's numeric tuning as constants grouped by skill: damage coefficients, costs,
 * ranges, speeds, durations, counts and per-level or per-stage amounts, with whole-number counts
 * as ints and the rest as floats.
 */
namespace JJBAMod.Survivors.Pucci
{
    public static class PucciStaticValues
    {
        //the punch
        public const float punchDamageCoefficient = 2.5f;
        public const float pucciPunchDamageCoefficient = 1.2f;
        public const float punchLockOnRange = 15f;
        public const float punchStandCost = 4f;

        //the disc
        public const float discDamageCoefficient = 3f;
        public const float discSpeed = 90f;
        public const float discStealDuration = 4f;

        public const int madeInHeavenDiscs = 3;
        public const float cMoonLaunchForce = 2500f;

        //the dash
        public const float dashDamageCoefficient = 3.5f;
        public const float dashStandCost = 18f;

        //the rush
        public const int rushHits = 12;
        public const float rushHitDamageCoefficient = 0.7f;
        public const float rushFinisherDamageCoefficient = 5f;

        public const float rushStandCost = 30f;
        public const int stagesPerEvolution = 3;
        public const float damagePerStage = 0.2f;
        public const float madeInHeavenMoveSpeed = 0.3f;
        public const float madeInHeavenAttackSpeed = 0.2f;

        //the universe reset
        public const float resetDuration = 8f;
        /// <summary>
        /// the time scale reached about two thirds of the way through the reset and held until
        /// Restore sets it back to 1.
        /// </summary>
        public const float resetTimeScale = 3f;
        /// <summary>
        /// full turns of the sun by the end of the reset; a whole number leaves the sun back at its
        /// starting angle on the last frame.
        /// </summary>
        public const float resetDayCycles = 12f;

        //the ultimate
        public const float ultimateStandCost = 40f;
        public const float ultimateCooldown = 30f;
        public const float hallucinationRadius = 30f;
        public const float hallucinationDuration = 6f;
        public const float gravityRadius = 25f;
        public const float gravityDuration = 8f;
        public const float gravityDamageCoefficientPerSecond = 2.5f;
        public const float gravityPull = 45f;

        //the rock
        public const float rockDamageCoefficient = 5f;
        public const float rockBlastRadius = 6f;
        public const float rockSpeed = 70f;

        //acceleration
        public const int accelerationMaxLevel = 3;
        public const float accelerationRadius = 80f;
        public const float accelerationMoveSpeedPerLevel = 0.4f;
        public const float accelerationAttackSpeedPerLevel = 0.3f;
        public const float accelerationCooldownPerLevel = 0.15f;
        public const float accelerationDrainPerLevel = 5f;
        public const float accelerationRestorePerHit = 2.5f;

        //the stand's second move
        public const float standSpecialCost = 25f;
        public const float standSpecialCooldown = 10f;

        public const float commandDiscDuration = 12f;
        public const float commandDiscBossDamageCoefficient = 10f;
        public const float inversionTouchDamageCoefficient = 5f;

        public const float inversionHealthShare = 0.25f;
        public const float inversionBossHealthShare = 0.06f;

        public const int inversionBleedStacks = 5;

        //the slashes
        public const float slashDistance = 24f;
        public const float slashRadius = 3.5f;
        public const int slashHits = 4;
        public const float slashDamageCoefficient = 2.2f;
    }
}
