/*
 * Registers the English display text for Pucci with JJBAMod.Modules.Language, one Add call per
 * key. Each key is PucciSurvivor.PUCCI_PREFIX followed by a fixed suffix. The strings carry
 * rich-text markup, <style=cIsUtility>/<style=cIsDamage> spans and <color=#hex> spans, and each
 * span must be closed. Nothing is computed here: every number players see is literal text in these
 * strings.
 */
namespace JJBAMod.Survivors.Pucci
{
    /// <summary>Player-facing strings for Pucci and White Snake.</summary>
    public static class PucciTokens
    {
        public static void Init()
        {
            // Every key below is this prefix plus a suffix, e.g. prefix + "NAME". Whatever reads a
            // token has to build the identical string, so renaming a suffix here stops that lookup
            // from matching.
            string token = PucciSurvivor.PUCCI_PREFIX;

            // Built by concatenation. The <color=#CCD3E0> opened before the first blank line stays
            // open across all three "< ! >" paragraphs and is closed only by the </color> at the
            // very end, so that tail must stay when paragraphs are added or removed.
            string description =
                "Enrico Pucci and White Snake, the stand that evolves on his way to heaven." +
                "<color=#CCD3E0>\n\n" +
                "< ! > Every 3 stages, White Snake evolves: first C-Moon, then Made in Heaven, each with its own cutscene from All-Star Battle R." +
                "\n\n" +
                "< ! > Each new stand changes several of your skills and gives +20% damage." +
                "\n\n" +
                "< ! > Your stand stays evolved for the rest of the run.</color>";

            // NAME, DESCRIPTION, SUBTITLE and LORE add nothing after the prefix but the suffix.
            // The skill keys below insert a slot part such as PRIMARY_PUNCH_ before NAME or
            // DESCRIPTION.
            JJBAMod.Modules.Language.Add(token + "NAME", "Enrico Pucci");
            JJBAMod.Modules.Language.Add(token + "DESCRIPTION", description);
            JJBAMod.Modules.Language.Add(token + "SUBTITLE", "The Path to Heaven");
            JJBAMod.Modules.Language.Add(token + "LORE", "\"Spiral staircase. Rhinoceros beetle. Desolation row. Fig tart...\"");

            JJBAMod.Modules.Language.Add(token + "OUTRO_FLAVOR", "...and so he left, one step closer to heaven.");
            JJBAMod.Modules.Language.Add(token + "OUTRO_FAILURE", "...and so he vanished, his heaven never reached.");

            JJBAMod.Modules.Language.Add(token + "STAND_NAME", "WHITE SNAKE");

            JJBAMod.Modules.Language.Add(token + "DEFAULT_SKIN_NAME", "Default");

            // The 3-stage evolution cycle and the +20% damage per stand are written out both here
            // and in the DESCRIPTION bullets above, so a change to either figure has to be made in
            // both places.
            JJBAMod.Modules.Language.Add(token + "PASSIVE_NAME", "Stand: White Snake");
            JJBAMod.Modules.Language.Add(token + "PASSIVE_DESCRIPTION",
                "Your stand uses the <style=cIsUtility>stand meter</style>. Every <style=cIsUtility>3 stages</style> it evolves: White Snake becomes <style=cIsUtility>C-Moon</style>, then <style=cIsUtility>Made in Heaven</style>. Each stand adds <style=cIsDamage>+20% damage</style>.");

            JJBAMod.Modules.Language.Add(token + "PRIMARY_PUNCH_NAME", "Stand Strike");
            JJBAMod.Modules.Language.Add(token + "PRIMARY_PUNCH_DESCRIPTION",
                "<style=cIsUtility>Agile.</style>" +
                "<style=cIsUtility>Lock on</style> to an enemy within 15m. Your stand flies to it and strikes for <style=cIsDamage>250% damage</style>.");

            // Skill descriptions state the base behaviour first, then add per-stand changes
            // introduced by a "C-Moon:" or "Made in Heaven:" label inside a cIsUtility span.
            JJBAMod.Modules.Language.Add(token + "SECONDARY_DISC_NAME", "Stand Disc");
            JJBAMod.Modules.Language.Add(token + "SECONDARY_DISC_DESCRIPTION",
                "Throw a disc for <style=cIsDamage>300% damage</style> that <style=cIsUtility>steals</style> the enemy's power, <style=cIsDamage>crippling</style> it for 4s. " +
                "<style=cIsUtility>C-Moon:</style> hurls a boulder instead, bursting for <style=cIsDamage>500% damage</style> around where it lands. " +
                "<style=cIsUtility>Made in Heaven:</style> throw 3.");

            JJBAMod.Modules.Language.Add(token + "UTILITY_DASH_NAME", "Stand Charge");
            JJBAMod.Modules.Language.Add(token + "UTILITY_DASH_DESCRIPTION",
                "<style=cIsUtility>Dash</style> forward behind your stand, which strikes everything in your path for <style=cIsDamage>350% damage</style>. " +
                "<style=cIsUtility>Made in Heaven:</style> the dash is <style=cIsUtility>instant</style>, up to 24m, cutting everything along it <style=cIsDamage>4 times for 220% damage</style>.");

            JJBAMod.Modules.Language.Add(token + "SPECIAL_RUSH_NAME", "Stand Barrage");
            JJBAMod.Modules.Language.Add(token + "SPECIAL_RUSH_DESCRIPTION",
                "Your stand hits the locked-on enemy <style=cIsDamage>12 times for 70% damage</style> each, then once more for <style=cIsDamage>500% damage</style>.");

            // The ultimate gets one NAME/DESCRIPTION pair per stand, using the suffixes
            // WHITESNAKE, CMOON and MIH. The TITLE_, STANDSPECIAL_ and EVOLVE_ keys below reuse
            // the same stand suffixes. EVOLVE_ exists only for CMOON and MIH, because White Snake
            // is the stand the run starts with.
            JJBAMod.Modules.Language.Add(token + "ULTIMATE_WHITESNAKE_NAME", "Melting Hallucination");
            JJBAMod.Modules.Language.Add(token + "ULTIMATE_WHITESNAKE_DESCRIPTION",
                "<style=cIsUtility>Ultimate.</style> Every enemy within 30m is <style=cIsUtility>slowed</style> and <style=cIsDamage>crippled</style> for 6s, and you turn <style=cIsUtility>invisible</style>. Changes as your stand evolves.");

            JJBAMod.Modules.Language.Add(token + "ULTIMATE_CMOON_NAME", "Gravity");
            JJBAMod.Modules.Language.Add(token + "ULTIMATE_CMOON_DESCRIPTION",
                "<style=cIsUtility>Ultimate.</style> C-Moon bends gravity around you for 8s: everything within 25m is <style=cIsUtility>forced to the ground</style>, slowed, and takes <style=cIsDamage>250% damage</style> every second.");

            JJBAMod.Modules.Language.Add(token + "ULTIMATE_MIH_NAME", "Universe Reset");
            JJBAMod.Modules.Language.Add(token + "ULTIMATE_MIH_DESCRIPTION",
                "<style=cIsUtility>Ultimate. Once per run.</style> Made in Heaven speeds time up to its end. For a few seconds the game runs faster, the sun spins through day and night and the sky turns to stars. Then the run <style=cIsUtility>loops back to a first stage</style>.");

            // A standalone message rather than a skill entry, so the whole line sits in one color
            // span. EVOLVE_CMOON and EVOLVE_MIH below follow the same form.
            JJBAMod.Modules.Language.Add(token + "UNIVERSE_RESET", "<color=#E6F0FF>Time has accelerated to its end. The universe begins again.</color>");

            // Title texts are all capitals. The White Snake title uses the ultimate's name,
            // Melting Hallucination, instead of the stand's name.
            JJBAMod.Modules.Language.Add(token + "TITLE_WHITESNAKE", "MELTING HALLUCINATION");
            JJBAMod.Modules.Language.Add(token + "TITLE_CMOON", "C-MOON");
            JJBAMod.Modules.Language.Add(token + "TITLE_MIH", "MADE IN HEAVEN");

            JJBAMod.Modules.Language.Add(token + "STANDSPECIAL_WHITESNAKE_NAME", "Command Disc");
            JJBAMod.Modules.Language.Add(token + "STANDSPECIAL_WHITESNAKE_DESCRIPTION",
                "<style=cIsUtility>Stand special.</style> White Snake pushes a command disc into the locked-on enemy: it <style=cIsUtility>fights for you</style> for 12s. Bosses resist, taking <style=cIsDamage>1000% damage</style> and a <style=cIsDamage>stun</style> instead.");

            JJBAMod.Modules.Language.Add(token + "STANDSPECIAL_CMOON_NAME", "Surface Inversion");
            JJBAMod.Modules.Language.Add(token + "STANDSPECIAL_CMOON_DESCRIPTION",
                "<style=cIsUtility>Stand special.</style> C-Moon's touch turns the enemy <style=cIsDamage>inside out</style>: <style=cIsDamage>500% damage</style> plus <style=cIsDamage>25% of its max health</style> (6% for bosses), and heavy <style=cIsDamage>bleeding</style>.");

            JJBAMod.Modules.Language.Add(token + "STANDSPECIAL_MIH_NAME", "Time Acceleration");
            // The meter figures are literal text and are not tied to any value in this file: 5 per
            // second per level, a 2.5 refund per hit, and a cap of 3 levels before the next press
            // turns it off.
            JJBAMod.Modules.Language.Add(token + "STANDSPECIAL_MIH_DESCRIPTION",
                "<style=cIsUtility>Stand special.</style> Each press speeds time up one level, up to 3. One more press turns it off. Each level: <style=cIsUtility>+40% move speed</style>, <style=cIsDamage>+30% attack speed</style>, faster cooldowns, and enemies within 80m are slowed more. Drains <style=cIsUtility>5 meter per second per level</style>, and the meter doesn't refill on its own while it runs; every hit you land refunds 2.5.");

            // Label for the count of stages still needed before the stand evolves.
            JJBAMod.Modules.Language.Add(token + "SOULS_NAME", "Stages toward evolution");

            JJBAMod.Modules.Language.Add(token + "EVOLVE_CMOON", "<color=#9EF29E>White Snake has become C-MOON.</color>");
            JJBAMod.Modules.Language.Add(token + "EVOLVE_MIH",   "<color=#E6F0FF>C-Moon has become MADE IN HEAVEN.</color>");
        }
    }
}
