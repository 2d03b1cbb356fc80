using UnityEngine;

namespace com.dravevik.general.extensions
{
    static class ColorExtensions
    {
        /// <summary>
        /// Utility function to get the color back as a string for the rich text components.
        /// </summary>
        public static string GetHexARGB(this Color color)
        {
            string hex = "";
            hex += ((int) (color.a * 255)).ToString("X2");
            hex += ((int) (color.r * 255)).ToString("X2");
            hex += ((int) (color.g * 255)).ToString("X2");
            hex += ((int) (color.b * 255)).ToString("X2");
            return hex;
        }

        /// <summary>
        /// Utility function to get the color back as a string for the rich text components.
        /// </summary>
        public static string GetHexRGBA(this Color color)
        {
            string hex = "";
            hex += ((int) (color.r * 255)).ToString("X2");
            hex += ((int) (color.g * 255)).ToString("X2");
            hex += ((int) (color.b * 255)).ToString("X2");
            hex += ((int) (color.a * 255)).ToString("X2");
            return hex;
        }
    }
}
