using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The adjust line button; isAdjustLineExec is true while strip ends are being adjusted.
    /// </summary>
    public class AdjustLineButtonScript : MonoBehaviour
    {
        public static bool isAdjustLineExec;

        /// <summary>
        /// Switches adjust-line mode (RunAdjustScript drags strip ends) on or off; it ends
        /// pick-sequence mode.
        /// </summary>
        private void OnClick()
        {
            isAdjustLineExec = !isAdjustLineExec;
            ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine = isAdjustLineExec;
            if (isAdjustLineExec)
            {
                SequenceButtonScript.isRunSequence = false;
                ConfigurationFilesLoader.SnapShotInteraction_Instance.IsPickSequence = false;
            }
        }
    }
}
