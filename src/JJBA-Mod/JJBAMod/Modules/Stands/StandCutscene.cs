/*
 * Runs a stand's scripted cutscene as an entity state. A subclass supplies segments, and each
 * segment may give an animation for the user, an animation for the stand, a camera segment and a
 * sound. Advance starts each segment once the frame counts of the segments before it have elapsed.
 * For the whole Duration the server gives the body timed invincibility and FixedUpdate holds the
 * body in place. When a camera track is given, Update places the main camera by sampling the
 * current segment and aims it at the body, and the camera's pose is saved on enter and restored on
 * exit. StandCinematic reads camera tracks from a text asset, and StandCutsceneTitle draws the
 * optional title.
 */
using System.Collections.Generic;
using System.Globalization;
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Modules.Stands
{
    // A stand's cutscene on the "Body" machine: its segments play in turn while the user holds still,
    // with the title over the screen; then back to main.
    public abstract class StandCutscene : BaseState
    {
        // Segment lengths are in frames of the animations, which run at 30 frames a second.
        public const float FrameRate = 30f;

        /// <summary>
        /// Any string field may be null or empty to skip that part. frames is the segment's length,
        /// so 45 frames last 1.5 seconds.
        /// </summary>
        public class Segment
        {
            public string userState, standState, cameraSegment, sound;
            public float frames;
        }

        /// <summary>
        /// Advance, Update and Duration each read this again, so the timings stay consistent only
        /// if it returns the same segments every time.
        /// </summary>
        protected abstract Segment[] Segments { get; }
        /// <summary>
        /// Null turns off camera control, and the camera is then left where the game puts it.
        /// </summary>
        protected virtual StandCinematic.Track Track => null;
        /// <summary>
        /// A null or empty token means no title is drawn.
        /// </summary>
        protected virtual string TitleToken => null;
        protected virtual Color TitleColor => Color.white;

        /// <summary>
        /// Runs on enter, after the title has been set up and before the first segment starts.
        /// </summary>
        protected virtual void OnCutsceneStart()
        {
        }

        /// <summary>
        /// All segment frames are summed and divided by FrameRate: segments of 30, 45 and 15 frames
        /// last 90 / 30 = 3 seconds.
        /// </summary>
        protected float Duration
        {
            get
            {
                float frames = 0f;
                foreach (Segment segment in Segments)
                    frames += segment.frames;
                return frames / FrameRate;
            }
        }

        /// <summary>
        /// -1 means no segment has started yet. The index reaches Segments.Length once the last
        /// segment has run out.
        /// </summary>
        int index = -1;
        /// <summary>
        /// The fixedAge, in seconds, at which the current segment began.
        /// </summary>
        float segmentStart;
        StandCutsceneTitle title;
        Camera camera;
        /// <summary>
        /// The camera's pose on enter, put back in OnExit.
        /// </summary>
        Vector3 cameraPosition;
        Quaternion cameraRotation;

        public override void OnEnter()
        {
            base.OnEnter();
            camera = Camera.main;
            if (camera)
            {
                cameraPosition = camera.transform.position;
                cameraRotation = camera.transform.rotation;
            }
            // The buff is added only where the server is active, and it lasts the cutscene's whole
            // Duration.
            if (NetworkServer.active && characterBody)
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, Duration);
            if (!string.IsNullOrEmpty(TitleToken))
            {
                // The title component sits on the body's object and is destroyed in OnExit.
                title = gameObject.AddComponent<StandCutsceneTitle>();
                title.text = RoR2.Language.GetString(TitleToken);
                title.color = TitleColor;
            }
            OnCutsceneStart();
            // With index at -1, this first call starts segment 0 at once, with segmentStart at 0.
            Advance();
        }

        // Starts every segment whose time has come.
        void Advance()
        {
            Segment[] segments = Segments;
            // The loop starts every segment that has come due, not just one per step. Trace with
            // segments of 30 and 15 frames: at fixedAge 1.0 segment 0 (1 s) has ended, so
            // segmentStart becomes 1 and segment 1 starts; segment 1 then ends at 1.5 s.
            while (index < segments.Length && (index < 0 || fixedAge >= segmentStart + segments[index].frames / FrameRate))
            {
                if (index >= 0)
                    segmentStart += segments[index].frames / FrameRate;
                // After the last segment, index stays at Segments.Length and the loop never runs
                // again.
                if (++index >= segments.Length)
                    return;
                Segment segment = segments[index];
                if (!string.IsNullOrEmpty(segment.userState))
                    PlayAnimation("FullBody, Override", segment.userState);
                if (!string.IsNullOrEmpty(segment.standState))
                    GetComponent<StandUser>()?.PlayStandAnimation(segment.standState);
                if (!string.IsNullOrEmpty(segment.sound))
                    Util.PlaySound(segment.sound, gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Velocity is set to zero on every fixed step, which holds the user in place for the
            // whole cutscene.
            if (characterMotor)
                characterMotor.velocity = Vector3.zero;
            Advance();
            // Only the authority changes the state, and it leaves as soon as fixedAge reaches the
            // summed Duration.
            if (isAuthority && fixedAge >= Duration)
                outer.SetNextStateToMain();
        }

        public override void Update()
        {
            base.Update();
            Segment[] segments = Segments;
            // Placing the camera needs a camera, a segment that has started and not finished, a
            // track and a body; if any is missing, the camera is left alone this frame.
            if (!camera || index < 0 || index >= segments.Length || Track == null || !characterBody)
                return;
            // facing is a rotation built from the body's forward direction; multiplying a key by
            // it turns the key's right, up and forward offsets into world space.
            Quaternion facing = StandUser.Flat(characterDirection ? characterDirection.forward : transform.forward);
            // The frame inside the segment can be fractional: 0.5 s into a segment samples frame
            // 15. A missing segment name or an empty key list leaves the camera untouched.
            if (!Track.Sample(segments[index].cameraSegment, (fixedAge - segmentStart) * FrameRate, out Vector3 key))
                return;
            // The camera goes to the feet plus the rotated key. For example, key (0, 2, -4) puts
            // it 2 units above the feet and 4 behind the user, and it then turns to look at the
            // body's core.
            camera.transform.position = characterBody.footPosition + facing * key;
            Vector3 look = characterBody.corePosition - camera.transform.position;
            // A zero vector cannot give a direction to look along, so the rotation is left
            // unchanged when the camera sits exactly on the core.
            if (look.sqrMagnitude > 0f)
                camera.transform.rotation = Quaternion.LookRotation(look);
        }

        public override void OnExit()
        {
            if (title)
            {
                // The title is disabled before Destroy so OnGUI stops drawing right away, because
                // Destroy takes effect only at the end of the frame.
                title.enabled = false;
                Object.Destroy(title);
            }
            if (camera)
            {
                // Puts back the camera pose saved in OnEnter.
                camera.transform.position = cameraPosition;
                camera.transform.rotation = cameraRotation;
            }
            PlayAnimation("FullBody, Override", "BufferEmpty");
            base.OnExit();
        }

        /// <summary>
        /// Only death can interrupt a cutscene.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    // Draws a running cutscene's title over the screen.
    public class StandCutsceneTitle : MonoBehaviour
    {
        public string text;
        public Color color;

        void OnGUI()
        {
            GUI.color = color;
            // The label spans the full screen width, between 70% and 80% of the screen height. It
            // is drawn in the component's color, which is set on GUI.color at each call.
            GUI.Label(new Rect(0f, Screen.height * 0.7f, Screen.width, Screen.height * 0.1f), text);
        }
    }

    // Camera tracks: named segments of keys, each a frame and a position relative to the user in his facing frame
    // (x right, y up, z forward), interpolated linearly between keys. Text format, one entry a line:
    //     segment NAME
    //     key FRAME x y z
    public static class StandCinematic
    {
        /// <summary>
        /// Keys in each segment must be in ascending frame order, because Sample searches for the
        /// first key at or past the requested frame.
        /// </summary>
        public class Track
        {
            /// <summary>
            /// Maps segment names to their keys; a name repeated in the text replaces the earlier
            /// list.
            /// </summary>
            internal readonly Dictionary<string, List<(float frame, Vector3 position)>> segments =
                new Dictionary<string, List<(float, Vector3)>>();

            // False for a missing or empty segment, which leaves the camera as it is.
            public bool Sample(string segment, float frame, out Vector3 position)
            {
                position = Vector3.zero;
                if (segment == null || !segments.TryGetValue(segment, out var keys) || keys.Count == 0)
                    return false;
                // Finds the first key at or after the frame; the result is -1 when the frame is
                // past the last key.
                int i = keys.FindIndex(k => k.frame >= frame);
                // Past the end the last key is held, at or before the first key the first key is
                // used, and between two keys the position is interpolated. For example, with keys
                // at frame 0 (0,0,0) and frame 30 (0,0,6), frame 15 gives t = 0.5 and position
                // (0,0,3).
                position = i < 0 ? keys[keys.Count - 1].position : i == 0 ? keys[0].position
                    : Vector3.Lerp(keys[i - 1].position, keys[i].position,
                        (frame - keys[i - 1].frame) / (keys[i].frame - keys[i - 1].frame));
                return true;
            }
        }

        public static Track LoadTrack(TextAsset asset)
        {
            if (!asset)
                return null;
            Track track = new Track();
            List<(float, Vector3)> keys = null;
            // Lines are split on '\n' only; a trailing '\r' counts as whitespace and is dropped by
            // the split below.
            foreach (string line in asset.text.Split('\n'))
            {
                // A null separator splits on any whitespace and empty entries are dropped, so
                // spacing and blank lines make no difference.
                string[] w = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                // Lines that match neither form are ignored, and so are keys that come before the
                // first segment line.
                if (w.Length == 2 && w[0] == "segment")
                    track.segments[w[1]] = keys = new List<(float, Vector3)>();
                else if (w.Length == 5 && w[0] == "key" && keys != null)
                    keys.Add((F(w[1]), new Vector3(F(w[2]), F(w[3]), F(w[4]))));
            }
            return track;
        }

        /// <summary>
        /// The invariant culture reads '.' as the decimal point whatever the locale. A malformed
        /// number throws FormatException and stops the load.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
