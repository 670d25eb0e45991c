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
        /// Switches pick-sequence mode (RunSequenceScript picks strips) on or off, ending
        /// adjust-line mode.
        /// </summary>
        private void OnClick()
        {
            isRunSequence = !isRunSequence;
            ConfigurationFilesLoader.SnapShotInteraction_Instance.IsPickSequence = isRunSequence;
            if (isRunSequence)
            {
                AdjustLineButtonScript.isAdjustLineExec = false;
                ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine = false;
            }
        }

        /// <summary>
        /// The reset button's: clears every sequence number and entry end, the next pick is 1,
        /// and the server is told that the runs are sequenced by hand.
        /// </summary>
        public void ResetSequence()
        {
            ConfigurationFilesLoader.RunSequenceScript_Instance.Reset();
            ConfigurationFilesLoader.RunAdjustScript_Instance.Reset();
        }

        /// <summary>
        /// Adds the tapped strip to the sequence; point is where it was tapped.
        /// </summary>
        public static void AddLineToSequence(int stripIndex, Vector3 point, int photoIndex)
        {
            throw new System.NotImplementedException(); // issue 8
        }
    }
}
