using System.Globalization;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Positions the server sends are normalized: scene units (1 unit = 1 km) east and north of
    /// the flight plan centre, which is the scene origin. x is east, z is north.
    /// </summary>
    public static class Position
    {
        public enum Types
        {
            MidMeridian,
            LatitudeLongitude
        }

        /// <summary>
        /// The coordinate system of the flight plan and the server.
        /// </summary>
        public static Types type = Types.MidMeridian;

        /// <summary>
        /// Example: "1.5" and "-2" give (1.5, 0, -2).
        /// </summary>
        public static Vector3 NormlizedToVector3(string east, string north)
        {
            return new Vector3(float.Parse(east, CultureInfo.InvariantCulture), 0f, float.Parse(north, CultureInfo.InvariantCulture));
        }
    }
}
