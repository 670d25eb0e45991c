using System.Collections.Generic;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The drawing height of each flat track-up layer, just above the strips, so that layers
    /// lying over one another keep a fixed order. Heights follow FlyPlanStrip.Height.
    /// </summary>
    public static class HeightManager
    {
        private static readonly Dictionary<string, float> offsets = new Dictionary<string, float>
        {
            { "altitude deviation", 0.01f },
            { "cross track deviation", 0.02f },
            { "course deviation", 0.03f },
        };

        public static float getHeight(string layer)
        {
            return FlyPlanStrip.Height + offsets[layer];
        }
    }
}
