/*
 * Color helpers: two fixed colors, luminance-based rescaling, evenly spaced hue spectra and three
 * luminance formulas. They also replace channels and convert between Color and either hex text or
 * a packed 32-bit ARGB integer whose layout ToHex and ToRGBA share.
 */
using UnityEngine;

namespace RaltaRix
{
    public static class ColorX
    {
        public static Color orange => new Color(1, 0.33f, 0);
        public static Color darkgray => new Color(0.26f, 0.26f, 0.27f);

        /// <summary>
        /// Scales RGB by luminance / lerp(current luminance, luminance, range), so range 0 reaches
        /// the target exactly and range 1 leaves the color unchanged. Example: gray 0.5 with
        /// luminance 0.25 and range 0 gives factor 0.5, producing gray 0.25. Alpha becomes 1 and
        /// channels are not clamped. A black source makes the divisor 0 unless range is 1.
        /// </summary>
        public static Color SetLuminance(Color source, float luminance, float range = 0)
        {
            float lumicue = Mathf.Lerp(LuminanceITUR(source), luminance, range);
            float factor = luminance / lumicue;
            return new Color(source.r * factor, source.g * factor, source.b * factor);
        }

        public static Color[] Spectrum(int count, float alpha = 1)
        {
            Color[] result = new Color[count];
            if (count == 0)
                return result;

            // Each index advances the phase by 2π/count radians, and green and blue lag red by a
            // quarter and a half turn. Example: count 4, index 1 gives red 1, green 0.5, blue 0.
            float phase = 6.28318548f / count;
            for (int i = 0; i < count; i++)
            {
                result[i] = new Color(
                    Mathf.Sin(phase * i + 0) * 0.5f + 0.5f,
                    Mathf.Sin(phase * i + 1.57079637f) * 0.5f + 0.5f,
                    Mathf.Sin(phase * i + 3.14159274f) * 0.5f + 0.5f,
                    alpha
                );
            }

            return result;
        }

        /// <summary>
        /// Uses the ITU-R BT.709 weights, which sum to 1, so white gives 1.
        /// </summary>
        public static float LuminanceITUR(this Color color) => 0.2126f * color.r + 0.7152f * color.g + 0.0722f * color.b;

        // NTSC luminance
        public static float LuminanceCCIR601(this Color color) => 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;

        // simplified CCIR601 luminance
        public static float LuminanceCCIR601Fast(this Color color) => (
            color.r + color.r +
            color.g + color.g + color.g +
            color.b
        ) / 6;

        public static Color WithAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
        public static Color WithRgb(this Color color, Vector3 rgb) => new Color(rgb.x, rgb.y, rgb.z, color.a);
        public static Color WithRgb(this Color color, Color rgb) => new Color(rgb.r, rgb.g, rgb.b, color.a);
        /// <summary>
        /// Emits #RRGGBBAA. Each channel is multiplied by 255 and truncated, so 0.999 gives FE, and
        /// channels outside 0–1 don't fit in two hex digits.
        /// </summary>
        public static string ToHtml(this Color color) => "#" + ((int)(color.r * 255)).ToString("X2") + ((int)(color.g * 255)).ToString("X2") + ((int)(color.b * 255)).ToString("X2") + ((int)(color.a * 255)).ToString("X2");

        public static uint ToHex(Color c)
        {
            // Packs alpha into the top byte, then red, green and blue, each channel times 255 and
            // truncated; ToRGBA reads the same layout back.
            return ((uint)(c.a * 255) << 24) | ((uint)(c.r * 255) << 16) | ((uint)(c.g * 255) << 8) | ((uint)(c.b * 255));
        }

        public static Color ToRGBA(uint hex)
        {
            // Example: 0x80FF0000 gives red 1, green 0, blue 0 and alpha 128/255 ≈ 0.502.
            return new Color(
                ((hex >> 16) & 0xFF) / 255f,  // RED    0xFF
                ((hex >> 8) & 0xFF) / 255f,   // GREEN  0xFF
                ((hex) & 0xFF) / 255f,        // BLUE   0xFF
                ((hex >> 24) & 0xFF) / 255f   // ALPHA  0xFF
            );
        }
    }
}
