using System;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The planned footprint of a strip's run. stripWidth is in scene units, across the strip.
    /// </summary>
    [Serializable]
    public class RunSpecification
    {
        public float stripWidth;
    }
}
