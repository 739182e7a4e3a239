/*
 * Holds the sound event names that Pucci's skills play, as constants for single sounds and arrays
 * for sounds chosen by combo step or by stand.
 */
namespace JJBAMod.Survivors.Pucci
{
    // Sound event names for Pucci and his stands.
    public static class PucciSounds
    {
        public const string pucciPunchHit = "Play_bandit2_m2_impact";

        // Skill samples.
        public const string discThrow = "Play_Pucci_Disc";
        public const string discHit = "Play_JJBA_KnifeHit";
        public const string dash = "Play_Pucci_Dash";
        public const string rushStart = "Play_Pucci_Rush";
        public const string rushFinish = "Play_Pucci_RushFinish";
        public const string universeReset = "Play_Pucci_UniverseReset";
        public const string madeInHeavenDash = "Play_Pucci_MiHDash";
        public const string acceleration = "Play_Pucci_Accelerate";
        public const string evolve = "Play_Pucci_Evolve";

        /// <summary>
        /// Wraps the step onto the three shouts: steps 0, 1, 2 and 3 give Shout1, Shout2, Shout3
        /// and Shout1.
        /// </summary>
        public static string PunchShout(int step) => punchShouts[step % punchShouts.Length];

        /// <summary>
        /// Each of these arrays has three entries, and unlike PunchShout nothing here wraps the
        /// index, so callers must stay within 0 to 2.
        /// </summary>
        public static readonly string[] standPunchSwings =
        {
            "Play_JJBA_StandSwing1",
            "Play_JJBA_StandSwing2",
            "Play_JJBA_StandSwing3"
        };

        public static readonly string[] standPunchHits =
        {
            "Play_JJBA_StandHit1",
            "Play_JJBA_StandHit2",
            "Play_JJBA_StandHit3"
        };

        public static readonly string[] pucciSwings =
        {
            "Play_Kira_Swing1",
            "Play_Kira_Swing2",
            "Play_Kira_Swing3"
        };

        private static readonly string[] punchShouts =
        {
            "Play_Pucci_Shout1",
            "Play_Pucci_Shout2",
            "Play_Pucci_Shout3"
        };

        // Secondary: disc / C-Moon / acceleration.
        public static readonly string[] standSpecial = { discThrow, "Play_Pucci_CMoon", acceleration };

        // Ultimate: White Snake / C-Moon / Made in Heaven.
        public static readonly string[] ultimate = { "Play_Pucci_WhiteSnake", "Play_Pucci_CMoon", "Play_Pucci_MadeInHeaven" };
    }
}
