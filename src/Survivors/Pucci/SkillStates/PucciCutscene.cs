/*
 * Runs Pucci's ultimate cutscene through the shared StandCutscene base, which reads its segment
 * list, camera track, title token and colour from the overrides here. Every override indexes the
 * same arrays by the evolution stage, so stage 0, 1 and 2 each get a matching sequence, title and
 * colour. On the server, when the cutscene starts, every living enemy within 80 units is given
 * Nullified for the cutscene's Duration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;

namespace JJBAMod.Survivors.Pucci.SkillStates
{
    /// <summary>
    /// Ultimate cutscene, with its own sequence, title and colour per evolution stage.
    /// </summary>
    public class PucciCutscene : StandCutscene
    {
        /// <summary>
        /// One static track shared by every cutscene instance and passed to the base class
        /// unchanged through Track.
        /// </summary>
        public static StandCinematic.Track track;

        /// <summary>
        /// Indexed by Stage: stage 0 plays three segments (46 + 281 + 35 frames), stage 1 and stage
        /// 2 play two each.
        /// </summary>
        private static readonly Segment[][] stageSegments = new Segment[][]
        {
            new Segment[]
            {
                new Segment { userState = "WSCut", cameraSegment = "cut", frames = 46f, sound = "Play_Pucci_WSCut" },
                new Segment { userState = "WSAtk", cameraSegment = "atk", frames = 281f, sound = "Play_Pucci_WSAtk" },
                new Segment { userState = "WSEnd", standState = "UltEnd", frames = 35f }
            },
            new Segment[]
            {
                new Segment { userState = "CMCut", cameraSegment = "fcut", frames = 121f, sound = "Play_Pucci_CMoonCut" },
                new Segment { userState = "CMStart", standState = "UltStart", frames = 91f }
            },
            new Segment[]
            {
                new Segment { userState = "MiHCut", cameraSegment = "fcut2", frames = 271f, sound = "Play_Pucci_MiHCut" },
                new Segment { userState = "MiHEnd", standState = "UltEnd", frames = 45f }
            }
        };

        private static readonly string[] titles = new string[] { "TITLE_WHITESNAKE", "TITLE_CMOON", "TITLE_MIH" };

        private static readonly Color[] colors = new Color[]
        {
            new Color(0.9f, 0.95f, 0.9f),
            new Color(0.6f, 0.95f, 0.6f),
            new Color(0.9f, 0.95f, 1f)
        };

        /// <summary>
        /// -1 means "not looked up yet". The first read of Stage caches the value, so an evolution
        /// during the cutscene does not switch its segments, title or colour partway through.
        /// </summary>
        private int stage = -1;
        private int Stage
        {
            get
            {
                if (this.stage < 0)
                {
                    // A body without PucciEvolution falls back to stage 0.
                    PucciEvolution evolution = GetComponent<PucciEvolution>();
                    this.stage = evolution ? evolution.Stage : 0;
                }
                return this.stage;
            }
        }

        protected override Segment[] Segments => stageSegments[Stage];
        protected override StandCinematic.Track Track => track;
        protected override string TitleToken => PucciSurvivor.PUCCI_PREFIX + titles[Stage];
        protected override Color TitleColor => colors[Stage];

        protected override void OnCutsceneStart()
        {
            // Buffs are granted only on the server; clients just play the cutscene.
            if (!NetworkServer.active)
                return;

            // Nearby enemies are nullified for the cutscene's length.
            foreach (CharacterBody body in EnemiesWithin(80f))
                body.AddTimedBuff(RoR2Content.Buffs.Nullified, Duration);
        }

        /// <summary>
        /// Compares squared distances so no square root is taken: with radius 80, a body 70 away
        /// gives 4900 ≤ 6400 and is kept. Dead bodies, bodies without a team component and bodies
        /// on the user's team are skipped.
        /// </summary>
        private List<CharacterBody> EnemiesWithin(float radius)
        {
            List<CharacterBody> found = new List<CharacterBody>();
            TeamIndex team = GetTeam();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                if (body && body.healthComponent && body.healthComponent.alive
                    && body.teamComponent && body.teamComponent.teamIndex != team
                    && (body.corePosition - characterBody.corePosition).sqrMagnitude <= radius * radius)
                    found.Add(body);
            return found;
        }
    }
}
