using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class SnapShotButtonScript : MonoBehaviour
    {
        public float ButtonIconScale = 1f;
        public SnapShotViewButton TrackupButton = new SnapShotViewButton();
        public SnapShotViewButton OverviewButton = new SnapShotViewButton();
        public GameObject AbortLineButton;
        public GameObject GPSButton;
        public GameObject SimulationButton;
        public GameObject StopRunButton;
        public GameObject PhotoFlagButton;
        public GameObject TriggerCameraButton;
    }

    /// <summary>
    /// A view button of the button panel and its toolbar button; IsTrackup is true while the
    /// track-up view is shown.
    /// </summary>
    [System.Serializable]
    public class SnapShotViewButton
    {
        public ToolbarButton ToolbarButton = new ToolbarButton();
        public bool IsTrackup;
    }
}
