/*
 * Holds one run attempt as a strip id plus start and end positions, with a debug text form and an
 * equality test.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public struct RunAttempt
    {
        public int stripId;
        public Vector3 fromPos;
        public Vector3 toPos;

        // For debugging purposes only.
        public override string ToString()
        {
            string outputString = string.Empty;
            outputString = outputString + "RunAttempt " + stripId + ": [" + fromPos.x + "," + fromPos.y + "," + fromPos.z + "] --> ["
                                                        + toPos.x + "," + toPos.y + "," + toPos.z + "] ";

            return outputString;
        }

        /// <summary>
        /// Matches on strip id and on the x and z of both ends, using exact float comparison;
        /// heights are ignored, so attempts that differ only in y count as the same.
        /// </summary>
        public bool isSameAs(RunAttempt other)
        {
            bool stripIdEquals = (this.stripId == other.stripId);
            bool fromXEquals = this.fromPos.x == other.fromPos.x;
            bool fromZEquals = this.fromPos.z == other.fromPos.z;
            bool toXEquals = this.toPos.x == other.toPos.x;
            bool toZEquals = this.toPos.z == other.toPos.z;

            bool isSame = stripIdEquals && fromXEquals && fromZEquals && toXEquals && toZEquals;

            return isSame;
        }
    }
}
