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
        /// Adds the tapped strip (stripId is the id its collider names) to the sequence with the
        /// next sequence number, entered from the end nearer the tapped point. A strip already in
        /// the sequence keeps its number.
        /// </summary>
        public static void AddLineToSequence(int stripId, Vector3 point, int legId)
        {
            RunSequenceScript sequence = ConfigurationFilesLoader.RunSequenceScript_Instance;
            FlyPlanStrip strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Find(s => s.id == stripId);
            if (strip.sequenceNumber > 0)
            {
                return;
            }
            strip.sequenceNumber = sequence.sequenceNumber++;
            bool nearerFirst = point.squaredDistanceToInXandZ(strip.displayedFirstPhotoPosition) <= point.squaredDistanceToInXandZ(strip.displayedLastPhotoPosition);
            strip.photoOnIndex = nearerFirst ? strip.displayedFirstPhotoIndex : strip.displayedLastPhotoIndex;
            ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.stripsUpdated = true;
            ConfigurationFilesLoader.OverviewStripDisplayer_Instance.stripsUpdated = true;
        }
    }
}
