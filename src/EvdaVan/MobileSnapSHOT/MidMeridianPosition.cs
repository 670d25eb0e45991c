using System;
using System.Globalization;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A position in metres east and north on the mid-meridian projection. Normalized positions
    /// are scene units (1 unit = 1 km) from the centre, which is the scene origin.
    /// </summary>
    [Serializable]
    public class MidMeridianPosition
    {
        public const double MetresPerUnit = 1000.0;

        /// <summary>
        /// The mid-meridian position of the scene origin.
        /// </summary>
        public static double centerEast;
        public static double centerNorth;

        public double east;
        public double north;

        /// <summary>
        /// Sets the centre before anything is placed relative to it: from the flight plan file's
        /// "center east north" line (metres), or 0, 0 when it has none.
        /// </summary>
        public static void initializeCenter()
        {
            centerEast = 0;
            centerNorth = 0;
            string[][] lines = FlyPlanLoader.ReadFields(FlyPlanLoader.FlightPlanFileNames[0]);
            for (int i = 0; lines != null && i < lines.Length; i++)
            {
                if (lines[i].Length > 0 && lines[i][0] == "center")
                {
                    centerEast = double.Parse(lines[i][1], CultureInfo.InvariantCulture);
                    centerNorth = double.Parse(lines[i][2], CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Reads two normalized coordinates. Example: centre (500000, 6000000), "1.5" and "-2" give
        /// (501500, 5998000).
        /// </summary>
        public static MidMeridianPosition ParseStrings(string east, string north)
        {
            return new MidMeridianPosition
            {
                east = centerEast + double.Parse(east, CultureInfo.InvariantCulture) * MetresPerUnit,
                north = centerNorth + double.Parse(north, CultureInfo.InvariantCulture) * MetresPerUnit
            };
        }

        /// <summary>
        /// A normalized length in metres. Example: 0.002 gives 2.
        /// </summary>
        public static float NormlizedToMm(float normalized)
        {
            return (float)(normalized * MetresPerUnit);
        }
    }
}
