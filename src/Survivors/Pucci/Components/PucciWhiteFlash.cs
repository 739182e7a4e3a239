/*
 * Spawns a throwaway object that paints white over the screen, fading from strength to zero, then
 * destroys itself once its unscaled age reaches duration.
 */
using UnityEngine;

namespace JJBAMod.Survivors.Pucci.Components
{
    // White-out: a brief IMGUI flash over the whole screen that fades over its duration.
    public class PucciWhiteFlash : MonoBehaviour
    {
        static Texture2D white;
        float duration;
        float age;
        float strength;

        public static void Show(float duration, float strength = 1f)
        {
            var holder = new GameObject("PucciWhiteFlash");
            var flash = holder.AddComponent<PucciWhiteFlash>();
            flash.duration = duration;
            flash.strength = strength;
        }

        void Update()
        {
            // Unscaled time keeps the fade running at the same speed when the game's time scale is
            // slowed or zero.
            age += Time.unscaledDeltaTime;
            if (age >= duration) Destroy(gameObject);
        }

        void OnGUI()
        {
            if (!white)
            {
                white = new Texture2D(1, 1);
                white.SetPixel(0, 0, Color.white);
                white.Apply();
            }
            // Alpha falls linearly; strength 1, duration 0.5 at age 0.25 gives 0.5.
            GUI.color = new Color(1f, 1f, 1f, strength * (1f - age / duration));
            // Lower depth draws over other GUI.
            GUI.depth = -1000;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), white);
        }
    }
}
