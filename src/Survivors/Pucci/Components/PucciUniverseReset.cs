/*
 * plays a timed scene effect and then, on the server, loops the run back to a starting stage. the
 * effect speeds up game time, spins the brightest directional light through faster and faster
 * day-night turns, shifts the ambient and fog colours, and fades in a starfield sphere drawn on
 * the cpu around the camera. Start records the original light, ambient and fog values before
 * anything changes, so Restore can put them back. Update advances a 0-to-1 progress from unscaled
 * time, feeds it to Animate, fires a white flash near the end and calls Finish. a flag makes
 * Restore run only once, whether it is reached from Finish or from OnDestroy.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace JJBAMod.Survivors.Pucci.Components
{
    //the universe reset: ~8 seconds in which day and night run faster and faster and the
    //universe fades in around the world, and then the loop has been rewound.
    public class PucciUniverseReset : MonoBehaviour
    {
        static float Duration
        {
            get { return PucciStaticValues.resetDuration; }
        }

        public static void Begin(bool server)
        {
            // only one reset runs at a time; a call while one exists does nothing, not even the
            // chat message.
            if (Object.FindObjectOfType<PucciUniverseReset>()) return;
            PucciUniverseReset reset = new GameObject("PucciUniverseReset").AddComponent<PucciUniverseReset>();
            // only the server instance changes the stage in Finish; otherwise the instance only
            // plays the visuals.
            reset.server = server;
            if (server) Chat.SendBroadcastChat(new Chat.SimpleChatMessage
            {
                baseToken = "TELTELIX_PUCCI_UNIVERSE_RESET"
            });
        }

        float age;
        bool server;
        bool finished;
        Light sun;
        Quaternion sunRotation;
        float sunIntensity;
        Color sunColor;
        Color ambient;
        Color fogColor;
        GameObject sky;
        Material skyMaterial;
        bool flashed;
        bool restored;

        void Start()
        {
            //the sun is the brightest directional light
            foreach (Light light in Object.FindObjectsOfType<Light>())
            {
                if (light.type != LightType.Directional) continue;
                // keeps the most intense directional light; if there is none, sun stays null and
                // every sun step is skipped.
                if (!sun || light.intensity > sun.intensity) sun = light;
            }
            if (sun)
            {
                sunRotation = sun.transform.rotation;
                sunIntensity = sun.intensity;
                sunColor = sun.color;
            }
            // these are captured before MakeSky or any Animate call, so Restore brings back the
            // values from before the effect.
            ambient = RenderSettings.ambientLight;
            fogColor = RenderSettings.fogColor;
            Guard(delegate () { MakeSky(); });
        }

        void Update()
        {
            if (finished) return;
            // paused frames do not advance age, so the effect waits while the game is paused.
            if (PauseManager.isPaused) return;
            // unscaled time is used because Animate raises Time.timeScale; with scaled time the 8
            // second reset would end early.
            age += Time.unscaledDeltaTime;
            float t = Mathf.Clamp01(age / Duration);
            Guard(delegate () { Animate(t); });
            // with a duration of 8 the flash fires at 7.4 seconds, and the flag keeps it to one
            // flash.
            if (age >= Duration - 0.6f && !flashed)
            {
                flashed = true;
                //the white of the reset
                PucciWhiteFlash.Show(1.2f, 1f);
            }
            if (age >= Duration) Finish();
        }

        //time speeds up, day and night race, and the sky fades in
        void Animate(float t)
        {
            // SmoothStep clamps its input, and t*1.5 reaches 1 at t of about 0.67, so the time
            // scale rises from 1 to 3 over the first 5.3 seconds of 8 and then holds.
            Time.timeScale = Mathf.Lerp(1f, PucciStaticValues.resetTimeScale,
                Mathf.SmoothStep(0f, 1f, t * 1.5f));

            if (sun)
            {
                //the sun circles the world, faster and faster
                float cycles = PucciStaticValues.resetDayCycles * t * t;
                sun.transform.rotation = Quaternion.AngleAxis(cycles * 360f, Vector3.right) * sunRotation;
                //bright while it points down, dark between
                float day = Mathf.Clamp01(Vector3.Dot(sun.transform.forward, Vector3.down) * 2f + 0.5f);
                sun.intensity = sunIntensity * Mathf.Lerp(0.05f, 1.2f, day);
                sun.color = Color.Lerp(new Color(0.4f, 0.45f, 1f), sunColor, day);
            }

            //and underneath it all, the ambient light and fog shift
            float bleach = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(t * 1.8f - 0.1f));
            RenderSettings.ambientLight = Color.Lerp(ambient, new Color(0.35f, 0.3f, 0.55f), bleach);
            RenderSettings.fogColor = Color.Lerp(fogColor, new Color(0.08f, 0.05f, 0.18f), bleach);

            if (sky)
            {
                Camera camera = Camera.main;
                if (camera)
                {
                    sky.transform.position = camera.transform.position;
                    // a primitive sphere is one unit across, so this scale is its diameter,
                    // putting its surface at 0.85 times the far clip distance, capped at a 6000
                    // unit diameter.
                    sky.transform.localScale = Vector3.one * Mathf.Min(camera.farClipPlane * 1.7f, 6000f);
                }
                // the sky turns 4 degrees per unscaled second around the vertical axis.
                sky.transform.rotation = Quaternion.Euler(0f, age * 4f, 0f);
                // the sky's alpha follows bleach, so it fades in together with the ambient and fog
                // shift.
                skyMaterial.color = new Color(1f, 1f, 1f, bleach);
            }
        }

        //the reset: the world and the sun go back and a starting stage is loaded
        void Finish()
        {
            // set first so Update does nothing more, even in the frame before destruction takes
            // effect.
            finished = true;
            Restore();
            // there may be no active run, in which case only the visuals end.
            if (server && Run.instance)
            {
                Guard(delegate ()
                {
                    SceneDef stage = PickFirstStage();
                    Log.Message("universe reset: looping to " + (stage ? stage.cachedName : "nothing"));
                    if (stage) Run.instance.AdvanceStage(stage);
                });
            }
            // destroying the object calls OnDestroy, whose Restore returns at once because
            // restored is already set.
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            // covers the object being destroyed before Finish, so time scale, light, ambient and
            // fog are still put back.
            Restore();
        }

        void Restore()
        {
            if (restored) return;
            restored = true;
            // done outside Guard so the time scale goes back to 1 even if restoring the rest
            // throws.
            Time.timeScale = 1f;
            Guard(delegate ()
            {
                if (sun)
                {
                    sun.transform.rotation = sunRotation;
                    sun.intensity = sunIntensity;
                    sun.color = sunColor;
                }
                RenderSettings.ambientLight = ambient;
                RenderSettings.fogColor = fogColor;
                if (sky) Destroy(sky);
            });
        }

        /// <summary>
        /// an exception in the action is logged and swallowed, so the calling method goes on with
        /// its remaining steps.
        /// </summary>
        static void Guard(System.Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }
        }

        void MakeSky()
        {
            sky = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sky.name = "PucciUniverseSky";
            // the collider is removed so the sphere around the camera does not collide with
            // anything.
            Collider collider = sky.GetComponent<Collider>();
            if (collider) Destroy(collider);
            // the sky starts with zero alpha; Animate raises it.
            skyMaterial = Modules.FX.Material(SkyTexture(), new Color(1f, 1f, 1f, 0f), 2501);
            MeshRenderer renderer = sky.GetComponent<MeshRenderer>();
            renderer.sharedMaterial = skyMaterial;
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            renderer.receiveShadows = false;
        }

        //the universe as it is: the deep, nebulae and stars.
        //drawn once, on the cpu, and cached for every run after this
        static Texture2D skyTexture;

        /// <summary>
        /// the texture is built only once and reused by every later reset.
        /// </summary>
        static Texture2D SkyTexture()
        {
            if (skyTexture) return skyTexture;
            const int width = 1024;
            const int height = 512;
            Color[] pixels = new Color[width * height];
            Color deep = new Color(0.01f, 0.008f, 0.04f);
            Color nebula = new Color(0.30f, 0.12f, 0.50f);
            Color cloth = new Color(0.08f, 0.32f, 0.50f);

            for (int y = 0; y < height; y++)
            {
                // pixel centres map to latitudes from -pi/2 to pi/2 and longitudes from 0 to 2pi,
                // giving a direction on the unit sphere, so the noise below is sampled in 3d and
                // meets without a seam where the longitude wraps.
                float lat = ((y + 0.5f) / height) * Mathf.PI - Mathf.PI / 2f;
                for (int x = 0; x < width; x++)
                {
                    float lon = ((x + 0.5f) / width) * Mathf.PI * 2f;
                    Vector3 dir = new Vector3(
                        Mathf.Cos(lat) * Mathf.Cos(lon),
                        Mathf.Sin(lat),
                        Mathf.Cos(lat) * Mathf.Sin(lon));
                    // different scales and offsets keep the two noise patterns independent of each
                    // other.
                    float clouds = Fbm(dir * 2.2f + new Vector3(10f, 20f, 30f));
                    float ribbons = Fbm(dir * 4.5f + new Vector3(-7f, 3f, 11f));
                    Color color = Color.Lerp(deep, nebula, Mathf.SmoothStep(0.45f, 0.80f, clouds));
                    color = Color.Lerp(color, cloth, Mathf.SmoothStep(0.55f, 0.85f, ribbons) * 0.6f);
                    pixels[y * width + x] = color;
                }
            }

            //a few thousand stars on top, the brightest slightly blown out
            System.Random rng = new System.Random(1987);
            // the fixed seed draws the same 2600 stars every time the texture is built.
            for (int i = 0; i < 2600; i++)
            {
                int cx = rng.Next(width);
                int cy = rng.Next(height);
                // cubing a uniform value favours dim stars; brightness runs from 0.1 to 1, and
                // only values above about 0.82 before cubing pass 0.6, so roughly 18 percent of
                // stars get the four dimmer neighbour pixels.
                float bright = (float)System.Math.Pow(rng.NextDouble(), 3) * 0.9f + 0.1f;
                Color add = Color.Lerp(new Color(0.75f, 0.85f, 1f), new Color(1f, 0.95f, 0.85f), (float)rng.NextDouble()) * bright;
                Plot(pixels, width, height, cx, cy, add);
                if (bright > 0.6f)
                {
                    Plot(pixels, width, height, cx + 1, cy, add * 0.4f);
                    Plot(pixels, width, height, cx - 1, cy, add * 0.4f);
                    Plot(pixels, width, height, cx, cy + 1, add * 0.4f);
                    Plot(pixels, width, height, cx, cy - 1, add * 0.4f);
                }
            }

            // the texture is built with mipmaps, and Apply(true, true) updates them and makes the
            // texture no longer readable from the cpu.
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, true);
            texture.name = "PucciUniverseSky";
            texture.wrapMode = TextureWrapMode.Clamp;
            skyTexture = texture;
            skyTexture.SetPixels(pixels);
            skyTexture.Apply(true, true);
            return skyTexture;
        }

        static void Plot(Color[] pixels, int width, int height, int x, int y, Color add)
        {
            // rows past the top or bottom are dropped, while columns wrap around because longitude
            // repeats: x of -1 becomes width - 1.
            if (y < 0 || y >= height) return;
            x = (x + width) % width;
            Color c = pixels[y * width + x];
            // each channel is capped at 1, so a bright star over a nebula saturates instead of
            // overflowing.
            pixels[y * width + x] = new Color(Mathf.Min(1f, c.r + add.r), Mathf.Min(1f, c.g + add.g), Mathf.Min(1f, c.b + add.b));
        }

        static float Fbm(Vector3 p)
        {
            float total = 0f;
            float amplitude = 0.5f;
            for (int i = 0; i < 4; i++)
            {
                // averaging 2d perlin noise on three planes stands in for 3d noise at the sampled
                // point.
                total += amplitude * (Mathf.PerlinNoise(p.x, p.y) + Mathf.PerlinNoise(p.y, p.z) + Mathf.PerlinNoise(p.z, p.x)) / 3f;
                p *= 2.03f;
                amplitude *= 0.5f;
            }
            // the four octave amplitudes add up to 0.5 + 0.25 + 0.125 + 0.0625 = 0.9375, so
            // dividing by it brings the sum back to roughly 0 to 1.
            return total / 0.9375f;
        }

        //back at the start: one of the run's starting scenes, picked at random
        static SceneDef PickFirstStage()
        {
            List<SceneDef> scenes = new List<SceneDef>();
            SceneCollection start = Run.instance.startingSceneGroup;
            if (start)
            {
                foreach (SceneCollection.SceneEntry entry in start.sceneEntries)
                {
                    // entries with no scene are skipped.
                    if (entry.sceneDef) scenes.Add(entry.sceneDef);
                }
            }
            if (scenes.Count == 0)
            {
                //fallback when the run has no starting scenes
                foreach (string name in new string[] { "golemplains", "blackbeach" })
                {
                    // names that are not found are skipped by the check below.
                    SceneDef scene = SceneCatalog.FindSceneDef(name);
                    if (scene) scenes.Add(scene);
                }
            }
            // Random.Range excludes its upper bound, so any index of the list can be picked; with
            // no scenes this returns null and Finish leaves the stage as it is.
            return scenes.Count > 0 ? scenes[Random.Range(0, scenes.Count)] : null;
        }
    }
}
