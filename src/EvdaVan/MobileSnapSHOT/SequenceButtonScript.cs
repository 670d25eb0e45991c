using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The sequence button; isRunSequence is true while the user picks strips into a sequence.
    /// </summary>
    public class SequenceButtonScript : MonoBehaviour
    {
        public static bool isRunSequence;

        /// <summary>
        /// Adds the tapped strip to the sequence; point is where it was tapped.
        /// </summary>
        public static void AddLineToSequence(int stripIndex, Vector3 point, int photoIndex)
        {
            throw new System.NotImplementedException(); // issue 8
        }
    }
}
