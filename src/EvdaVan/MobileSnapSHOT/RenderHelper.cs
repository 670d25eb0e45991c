/*
 * Colour helpers: one maps custom_colors values to fixed Color32 values, the other changes only
 * the alpha of a material.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public static class RenderHelper
    {
        public static Color32 GetColor32(this custom_colors color, byte alpha = 255)
        {
            switch (color)
            {
                case custom_colors.GREEN_4:
                    return new Color32(0, 192, 0, alpha);
                case custom_colors.RED_4:
                    return new Color32(192, 0, 0, alpha);
                // Any value other than GREEN_4 or RED_4 falls back to (255, 128, 0).
                default:
                    return new Color32(255, 128, 0, alpha);
            }
        }

        public static void SetAlpha(this Material material, float alpha)
        {
            // Color is a struct, so the changed copy has to be assigned back before the material
            // shows the new alpha.
            Color color = material.color;
            color.a = alpha;
            material.color = color;
        }
    }
}
