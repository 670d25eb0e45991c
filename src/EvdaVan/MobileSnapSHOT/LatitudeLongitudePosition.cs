using System;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A geographic position in degrees.
    /// </summary>
    [Serializable]
    public class LatitudeLongitudePosition
    {
        public double latitude;
        public double longitude;
    }
}
