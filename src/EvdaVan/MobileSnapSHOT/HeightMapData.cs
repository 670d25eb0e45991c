using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public struct HeightMapData
    {
        public LatitudeLongitudePosition latLonPos;
        public Vector3 position;
        public float height;

        /// <summary>
        /// Divides each height by the range between the highest and lowest heights without
        /// subtracting the lowest, so results are not confined to 0..1. Example: heights 10 and 30
        /// give 0.5 and 1.5. A flat map has a range of zero and gives infinite or NaN heights.
        /// </summary>
        public static HeightMapData[,] normalizedHeightMap(HeightMapData[,] data)
        {
            HeightMapData[,] normalized = new HeightMapData[data.GetLength(0), data.GetLength(1)];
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
            extent = highest - lowest;
            for (int x = 0; x < xLength; x++)
            {
                for (int y = 0; y < yLength; y++)
                {
                    normalized[x, y].latLonPos = data[x, y].latLonPos;
                    normalized[x, y].position = data[x, y].position;
                    normalized[x, y].height = data[x, y].height / extent;
                }
            }
            return normalized;
        }
    }
}
