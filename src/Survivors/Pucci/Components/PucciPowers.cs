/*
 * finds the living bodies of other teams around a given body by scanning the engine's list of
 * every live character body and testing each one's distance from the body's core position.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Pucci.Components
{
    public static class PucciPowers
    {
        //every living body of another team within the radius
        public static List<CharacterBody> EnemiesWithin(CharacterBody body, float radius)
        {
            List<CharacterBody> found = new List<CharacterBody>();
            // a body with no team component counts as the player team, so player-team bodies are
            // then skipped as allies.
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (!other || !other.healthComponent || !other.healthComponent.alive) continue;
                if (!other.teamComponent || other.teamComponent.teamIndex == team) continue;
                // squared distances are compared, so no square root is taken: a radius of 30
                // accepts squared distances up to 900.
                if ((other.corePosition - body.corePosition).sqrMagnitude > radius * radius) continue;
                found.Add(other);
            }
            return found;
        }
    }
}
