/*
 * Holds one height-map sample: a geographic position, a world position and a height. A static
 * helper builds a new grid of the same size in two passes, first finding the lowest and highest
 * heights and then copying both positions unchanged while rescaling each height. The input grid is
 * left as it was.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public struct HeightMapData
    {
        public LatitudeLongitudePosition latLonPos;
        public Vector3 position;
        public float height;

        /// <summary>
        /// Scales each height to 0..1 between the lowest and highest heights. Example: heights 10,
        /// 20 and 30 give 0, 0.5 and 1. A flat map, whose range is zero, gives 0 everywhere.
        /// </summary>
        public static HeightMapData[,] normalizedHeightMap(HeightMapData[,] data)
        {
            HeightMapData[,] normalized = new HeightMapData[data.GetLength(0), data.GetLength(1)];
            // Starting at the opposite extremes means the first sample read replaces both bounds,
            // so any real height wins.
            float highest = float.MinValue;
            float lowest = float.MaxValue;
            float extent;
            int xLength = data.GetLength(0);
            int yLength = data.GetLength(1);
            for (int x = 0; x < xLength; x++)
            {
                for (int y = 0; y < yLength; y++)
                {
                    if (data[x, y].height > highest)
                    {
                        highest = data[x, y].height;
                    }
                    if (data[x, y].height < lowest)
                    {
                        lowest = data[x, y].height;
                    }
                }
            }
            // Computed once so the second pass divides by the same range for every cell.
            extent = highest - lowest;
            for (int x = 0; x < xLength; x++)
            {
                for (int y = 0; y < yLength; y++)
                {
                    // Assigning through the array element edits the stored struct in place, so
                    // nothing needs writing back.
                    normalized[x, y].latLonPos = data[x, y].latLonPos;
                    normalized[x, y].position = data[x, y].position;
                    normalized[x, y].height = extent == 0 ? 0 : (data[x, y].height - lowest) / extent;
                }
            }
            return normalized;
        }
    }
}
