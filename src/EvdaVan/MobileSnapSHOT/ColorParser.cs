using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public static class ColorParser
    {
        /// <summary>
        /// "r g b a" (bytes, split by the delimiter) to a colour, e.g. "255 128 0 255" is orange.
        /// </summary>
        public static Color32 ParseColor32Strings(string s, char delimiter)
        {
            string[] parts = s.Split(new char[] { delimiter }, System.StringSplitOptions.RemoveEmptyEntries);
            return new Color32(byte.Parse(parts[0]), byte.Parse(parts[1]), byte.Parse(parts[2]), byte.Parse(parts[3]));
        }
    }
}
