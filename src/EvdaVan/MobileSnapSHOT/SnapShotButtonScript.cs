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

        /// <summary>
        /// The track-up button: during a run, switches the track-up view in and out.
        /// </summary>
        public void OnTrackupButton()
        {
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted)
            {
                SetTrackup(!TrackupButton.IsTrackup);
            }
        }

        /// <summary>
        /// Shows the run in the track-up view from above the airplane, or leaves it (and third
        /// person) for the overview.
        /// </summary>
        public void SetTrackup(bool trackup)
        {
            TrackupButton.IsTrackup = trackup;
            ThirdPersonButtonScript.IsThirdPerson = false;
            if (trackup)
            {
                ConfigurationFilesLoader.TrackupView_Instance.SetTrackupCamera(ConfigurationFilesLoader.AirplaneController_Instance.GetLineToAirplaneDistance());
            }
            else
            {
                ConfigurationFilesLoader.TrackupView_Instance.ExitTrackUpView();
                ConfigurationFilesLoader.CameraController_Instance.SetAutoOverviewViewMode();
            }
        }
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
